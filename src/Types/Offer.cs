/*
 * Serializable description of a promotional offer: title, details, start and end dates as text,
 * landing page, restrictions, tags, a product-specific flag and a link to details. Properties wrap
 * fields directly, and ToString reports just the title.
 */
namespace WeldeMex.WelleRix.Types
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class Offer
    {
        #region Member Variables

        private string title;
        private string details;
        /// <summary>
        /// Start and end dates stay as strings; nothing here parses or compares them.
        /// </summary>
        private string startDate;
        private string endDate;
        private string landingPage;
        private string restrictions;
        /// <summary>
        /// Starts as an empty list so tags can be added right away, but the Tags setter accepts
        /// null and replaces it.
        /// </summary>
        private List<string> tags = new List<string>();
        private bool isProductSpecific;
        private string linkToOfferDetails;
        #endregion

        #region Public Properties

        public string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        public string Details
        {
            get { return this.details; }
            set { this.details = value; }
        }

        public string StartDate
        {
            get { return startDate; }
            set { startDate = value; }
        }

        public string EndDate
        {
            get { return this.endDate; }
            set {this.endDate = value; }
        }

        public string LandingPage
        {
            get { return this.landingPage; }
            set { this.landingPage = value; }
        }

        public string Restrictions
        {
            get { return this.restrictions; }
            set { this.restrictions = value; }
        }

        public List<string> Tags
        {
            get { return this.tags; }
            set { this.tags = value; }
        }

        public bool IsProductSpecific
        {
            get { return this.isProductSpecific; }
            set { this.isProductSpecific = value; }
        }

        public string LinkToOfferDetails
        {
            get { return this.linkToOfferDetails; }
            set { this.linkToOfferDetails = value; }
        }

        #endregion

        public override string ToString()
        {
            // A missing title yields an empty string rather than null, so callers can print or
            // concatenate the result without a null check.
            return this.title ?? string.Empty;
        }
    }
}
