/*
 * Holds one marketplace seller's offer for a product: price, shipping, up to two rebates,
 * condition, ship-from place, rating, stock and contact text. The constructor fills most numeric
 * fields with -1 and strings with empty values, so unset data can be told apart from real zeros.
 * IsValid relies on that by requiring a seller id and a price above -1. ToString turns the current
 * state into a compact dot-separated debug line through GenerateDebugOutput, which omits empty
 * rebate text and content store ids that are not positive.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Text;
using WeldeMex.PSCommonLib.Types;



namespace WeldeMex.WelleRix.Types
{
    public class MarketPlaceSeller
    {
        #region Member Variables

        /// <summary>
        /// Defaults to -1; IsValid treats any value of 0 or more as a known seller.
        /// </summary>
        private int sellerId;
        /// <summary>
        /// Defaults to -1; 0 counts as a real price for IsValid, so a free item still validates.
        /// </summary>
        private decimal price;
        private bool isBasketPrice;

        private string retailerShippingEstimateText;
        private Decimal shippingCost;
        /// <summary>
        /// Rebate amounts are not set by the constructor, so they start at 0 rather than -1 like
        /// the other numeric fields.
        /// </summary>
        private Decimal rebate1;
        private RebateTypes rebate1TypeId;
        private Decimal rebate2;
        private RebateTypes rebate2TypeId;

        /// <summary>
        /// Each parsed DateTime is kept apart from its matching *DateText string, and neither is
        /// derived from the other here.
        /// </summary>
        private DateTime rebate1StartDate;
        private DateTime rebate2StartDate;
        private DateTime rebate1EndDate;
        private DateTime rebate2EndDate;
        private string rebate1StartDateText;
        private string rebate2StartDateText;
        private string rebate1EndDateText;
        private string rebate2EndDateText;
        private string rebate1Link;
        private string rebate2Link;

        /// <summary>
        /// Condition and ship-from state start at their UNKNOWN members; ShipFromLocation is free
        /// text kept separate from the state.
        /// </summary>
        private ProductConditionTypes productConditionType;

        private StateTypes shipFromState;
        private string shipFromLocation;

        /// <summary>
        /// Stored trimmed when set through MarketPlaceSellerUniqueID; the constructor starts it
        /// empty.
        /// </summary>
        private string marketPlaceSellerUniqueId;

        private Decimal sellerRating;
        private Int32 sellerRatingCount;
        private string sellerComments;
        private Int32 sellerQuantityInStock;

        private string updatedProductUrl;

        private string marketPlaceSellerEmail;
        private string marketPlaceSellerPhone;
        private string marketPlaceSellerAboutUs;
        private Int64 contentStoreId;

        #endregion
        public MarketPlaceSeller()
        {
            //init seller
            this.sellerId = -1;
            this.price = -1;
            this.isBasketPrice = false;
            this.retailerShippingEstimateText = String.Empty;
            // -1 marks shipping cost as unknown, so a parsed free-shipping value of 0 stays
            // distinguishable from a missing one.
            this.shippingCost = -1;
            this.rebate1TypeId = RebateTypes.UNKNOWN;
            this.rebate2TypeId = RebateTypes.UNKNOWN;
            this.rebate1Link = String.Empty;
            this.rebate2Link = String.Empty;
            this.rebate1StartDateText = String.Empty;
            this.rebate2StartDateText = String.Empty;
            this.rebate1EndDateText = String.Empty;
            this.rebate2EndDateText = String.Empty;
            // All four rebate dates start at 1/1/1980; because day and month are both 1, the
            // parsed date is the same whether the current culture reads month or day first.
            this.rebate1StartDate = DateTime.Parse("1/1/1980");
            this.rebate1EndDate = DateTime.Parse("1/1/1980");
            this.rebate2StartDate = DateTime.Parse("1/1/1980");
            this.rebate2EndDate = DateTime.Parse("1/1/1980");

            this.productConditionType = ProductConditionTypes.UNKNOWN;
            this.shipFromState = StateTypes.UNKNOWN;
            this.shipFromLocation = String.Empty;

            this.marketPlaceSellerUniqueId = String.Empty;

            // Rating, rating count and stock all use -1 for unknown, so 0 ratings or 0 in stock
            // remain real values.
            this.sellerRating = -1;
            this.sellerRatingCount = -1;
            this.sellerComments = String.Empty;
            this.sellerQuantityInStock = -1;

            this.updatedProductUrl = String.Empty;

            this.marketPlaceSellerEmail = String.Empty;
            this.marketPlaceSellerPhone = String.Empty;
            this.marketPlaceSellerAboutUs = String.Empty;
            // A content store id of -1 also keeps it out of the debug line, which prints it only
            // when it is above 0.
            this.contentStoreId = -1;
        }
        /// <summary>
        /// Exposes sellerRating with no range check; the -1 set by the constructor means no rating
        /// was read.
        /// </summary>
        public decimal SellerRatingOutOf5
        {
            get { return this.sellerRating; }
            set { this.sellerRating = value; }
        }

        public int SellerRatingCount
        {
            get { return sellerRatingCount; }
            set { sellerRatingCount = value; }
        }

        public string SellerComments
        {
            get { return sellerComments; }
            set { sellerComments = value; }
        }

        public int SellerQuantityInStock
        {
            get { return sellerQuantityInStock; }
            set { sellerQuantityInStock = value; }
        }

        public string MarketPlaceSellerUniqueID
        {
            get { return marketPlaceSellerUniqueId; }
            // Trims surrounding whitespace on every assignment; assigning null throws
            // NullReferenceException from Trim.
            set { marketPlaceSellerUniqueId = value.Trim(); }
        }

        /// <summary>
        /// Reads and writes the same sellerId field that IsValid tests and that the debug line
        /// prints as rID.
        /// </summary>
        public int MarketPlaceAvalonSellerID
        {
            get { return sellerId; }
            set { sellerId = value; }
        }

        public decimal MarketPlaceSellerPrice
        {
            get { return price; }
            set { price = value; }
        }

        /// <summary>
        /// Defaults to false; it is printed in the debug line but plays no part in IsValid.
        /// </summary>
        public bool IsBasketPrice
        {
            get { return isBasketPrice; }
            set { isBasketPrice = value; }
        }

        /// <summary>
        /// Backed by retailerShippingEstimateText, which the debug line writes under the label
        /// stock.
        /// </summary>
        public string MarketPlaceSellerShippingEstimateText
        {
            get { return retailerShippingEstimateText; }
            set { retailerShippingEstimateText = value; }
        }

        /// <summary>
        /// Defaults to -1; IsValid does not look at it, so a seller with unknown shipping can still
        /// be valid.
        /// </summary>
        public decimal ShippingCost
        {
            get { return shippingCost; }
            set { shippingCost = value; }
        }

        public decimal Rebate1
        {
            get { return rebate1; }
            set { rebate1 = value; }
        }

        public decimal Rebate2
        {
            get { return rebate2; }
            set { rebate2 = value; }
        }

        public DateTime Rebate1StartDate
        {
            get { return rebate1StartDate; }
            set { rebate1StartDate = value; }
        }

        public DateTime Rebate1EndDate
        {
            get { return rebate1EndDate; }
            set { rebate1EndDate = value; }
        }

        public DateTime Rebate2StartDate
        {
            get { return rebate2StartDate; }
            set { rebate2StartDate = value; }
        }

        public DateTime Rebate2EndDate
        {
            get { return rebate2EndDate; }
            set { rebate2EndDate = value; }
        }

        public string Rebate1StartDateText
        {
            get { return rebate1StartDateText; }
            set { rebate1StartDateText = value; }
        }

        public string Rebate1EndDateText
        {
            get { return rebate1EndDateText; }
            set { rebate1EndDateText = value; }
        }

        public string Rebate2StartDateText
        {
            get { return rebate2StartDateText; }
            set { rebate2StartDateText = value; }
        }

        public string Rebate2EndDateText
        {
            get { return rebate2EndDateText; }
            set { rebate2EndDateText = value; }
        }

        public string Rebate1Link
        {
            get { return rebate1Link; }
            set { rebate1Link = value; }
        }

        public string Rebate2Link
        {
            get { return rebate2Link; }
            set { rebate2Link = value; }
        }

        public RebateTypes Rebate1Type
        {
            get { return rebate1TypeId; }
            set { rebate1TypeId = value; }
        }

        public RebateTypes Rebate2Type
        {
            get { return rebate2TypeId; }
            set { rebate2TypeId = value; }
        }

        public ProductConditionTypes ProductConditionType
        {
            get { return productConditionType; }
            set { productConditionType = value; }
        }

        public StateTypes ShipFromState
        {
            get { return shipFromState; }
            set { shipFromState = value; }
        }

        public string ShipFromLocation
        {
            get { return shipFromLocation; }
            set { shipFromLocation = value; }
        }
        /// <summary>
        /// Backed by updatedProductUrl; starts empty and is not included in the debug line.
        /// </summary>
        public string UpdateProductURL
        {
            get { return updatedProductUrl; }
            set { updatedProductUrl = value; }
        }
        public String MarketPlaceSellerEmail
        {
            get { return marketPlaceSellerEmail; }
            set { marketPlaceSellerEmail = value; }
        }
        public String MarketPlaceSellerPhone
        {
            get { return marketPlaceSellerPhone; }
            set { marketPlaceSellerPhone = value; }
        }
        public String MarketPlaceSellerAboutUs
        {
            get { return marketPlaceSellerAboutUs; }
            set { marketPlaceSellerAboutUs = value; }
        }
        /// <summary>
        /// Starts at -1; only values above 0 appear in ToString output.
        /// </summary>
        public Int64 ContentStoreID
        {
            get
            {
                return this.contentStoreId;
            }
            set { contentStoreId = value; }
        }
        #region Public Methods
        /// <summary>
        /// Needs both the seller id and the price above -1. For example, seller 12 with price 0 is
        /// valid, while a fresh instance, with both at -1, is not; other fields are ignored.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if ((sellerId > -1) && (price > -1))
                {
                    //minimum requirements for an avalon seller.
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Delegates to GenerateDebugOutput, whose catch turns any failure while building the line
        /// into error text instead of an exception.
        /// </summary>
        public override string ToString()
        {
            return GenerateDebugOutput();

        }
        #endregion

        /// <summary>
        /// Appends label:value pairs, each ended by a dot. The id, price, basket flag, shipping
        /// estimate and shipping cost are always written, and rebate texts and links only when they
        /// are not String.Empty. The condition follows, then the content store id only when it is
        /// above 0. A fresh seller given id 12 and price 9.99 yields
        /// rID:12.price:9.99.isBasketPrice:False.stock:.shippingCost:-1.ProductConditionType:UNKNOWN.
        /// under a culture using a dot decimal separator.
        /// </summary>
        private string GenerateDebugOutput()
        {
            string output = String.Empty;
            StringBuilder outputSb = new StringBuilder();
            try
            {
                outputSb.Append("rID:");
                outputSb.Append(sellerId.ToString());
                outputSb.Append(".");

                outputSb.Append("price:");
                outputSb.Append(price.ToString());
                outputSb.Append(".");

                outputSb.Append("isBasketPrice:");
                outputSb.Append(this.IsBasketPrice.ToString());
                outputSb.Append(".");

                outputSb.Append("stock:");
                // Calling ToString on a null estimate text throws NullReferenceException, which
                // the catch below turns into the error message.
                outputSb.Append(retailerShippingEstimateText.ToString());
                outputSb.Append(".");

                outputSb.Append("shippingCost:");
                outputSb.Append(shippingCost.ToString());
                outputSb.Append(".");

                // A null rebate text is not equal to String.Empty, so its label is still written,
                // followed by nothing, since StringBuilder appends null as empty.
                if (this.rebate1StartDateText != String.Empty)
                {
                    outputSb.Append("rebate1StartDate:");
                    outputSb.Append(rebate1StartDateText);
                    outputSb.Append(".");
                }

                if (this.rebate1EndDateText != String.Empty)
                {
                    outputSb.Append("rebate1EndDate:");
                    outputSb.Append(rebate1EndDateText);
                    outputSb.Append(".");
                }

                if (this.rebate1Link != String.Empty)
                {
                    outputSb.Append("rebate1Link:");
                    outputSb.Append(rebate1Link);
                    outputSb.Append(".");
                }

                if (this.rebate2StartDateText != String.Empty)
                {
                    outputSb.Append("rebate2StartDate:");
                    outputSb.Append(rebate2StartDateText);
                    outputSb.Append(".");
                }

                if (rebate2EndDateText != String.Empty)
                {
                    outputSb.Append("rebate2EndDate:");
                    outputSb.Append(rebate2EndDateText);
                    outputSb.Append(".");
                }

                if (rebate2Link != String.Empty)
                {
                    outputSb.Append("rebate2Link:");
                    outputSb.Append(rebate2Link);
                    outputSb.Append(".");
                }
                outputSb.Append("ProductConditionType:");
                outputSb.Append(productConditionType.ToString());
                outputSb.Append(".");
                // Ids of 0 and the default -1 are skipped; a positive id is appended as a plain
                // number.
                if(contentStoreId > 0)
                {
                    outputSb.Append("contentstoreid:");
                    outputSb.Append(contentStoreId);
                    outputSb.Append(".");
                }

                output = outputSb.ToString();
            }
            catch (Exception ex)
            {
                // Any exception while building replaces the whole partial output with this text
                // plus the exception message.
                output = "Error building debug output! err message:" + ex.Message;

            }
            return output;
        }
    }
}
