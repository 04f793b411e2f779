/*
 * Plain record of one discount: its type, amount, and start and end dates.
 */
using System;
using System.Xml.Serialization;

namespace WeldeMex.WelleRix.Types
{
    public class Discount
    {
        #region Member Variables

        private DiscountTypes discountType;
        /// <summary>
        /// Any decimal is accepted, including zero or negative amounts.
        /// </summary>
        private Decimal discountAmount;
        /// <summary>
        /// Both dates default to DateTime.MinValue when never set, and nothing here checks that the
        /// start precedes the end.
        /// </summary>
        private System.DateTime discountStartDate;
        private System.DateTime discountEndDate;

        #endregion

        #region Public Properties

        public DiscountTypes DiscountType
        {
            get { return this.discountType; }
            set { this.discountType = value; }
        }

        public Decimal DiscountAmount
        {
            get { return this.discountAmount; }
            set { this.discountAmount = value; }
        }

        public System.DateTime DiscountStartDate
        {
            get { return this.discountStartDate; }
            set { this.discountStartDate = value; }
        }

        public System.DateTime DiscountEndDate
        {
            get { return this.discountEndDate; }
            set { this.discountEndDate = value; }
        }

        #endregion
    }
}
