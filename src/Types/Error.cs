/*
 * Pairs an error number with two descriptions, one system-level and one friendly, exposed as plain
 * settable properties.
 */
using System;
using System.Xml.Serialization;

namespace WeldeMex.WelleRix.Types
{
    public class Error
    {
        #region Member Variables

        /// <summary>
        /// Starts at zero, and both descriptions start at null, since the class has no constructor
        /// that sets them.
        /// </summary>
        private Int32 errorNumber;
        private string errorDescriptionSystem;
        private string errorDescriptionFriendly;

        #endregion

        #region Public Properties

        public Int32 ErrorNumber
        {
            get { return errorNumber; }
            set { errorNumber = value; }
        }

        public string ErrorDescriptionSystem
        {
            get { return errorDescriptionSystem; }
            set { errorDescriptionSystem = value; }
        }

        public string ErrorDescriptionFriendly
        {
            get { return errorDescriptionFriendly; }
            set { errorDescriptionFriendly = value; }
        }

        #endregion
    }

}
