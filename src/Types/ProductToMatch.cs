/*
 * Two immutable holders for auto-match work. ProductToMatch carries a product, its seller, its
 * ProductState and its last match dates. SellerToMatch carries a seller with four request-limit
 * flags (per IP and global, per hour and per minute), plus whether a match already exists and its
 * URL. Both set every property once in a constructor and expose getters only, so an instance's
 * values cannot change after it is built.
 */
using System;

namespace WeldeMex.WelleRix.Types
{
    /// <summary>A product taken from the auto-match queue, with its match state.</summary>
    public class ProductToMatch
    {
        /// <summary>
        /// The constructor stores each argument as given, with no validation, so the dates and
        /// state are exactly what the caller read.
        /// </summary>
        public ProductToMatch(int productID, int sellerID, ProductState state, DateTime lastFullMatchDate, DateTime lastRematchDate, byte stateSixCount)
        {
            ProductID = productID;
            SellerID = sellerID;
            State = state;
            LastFullMatchDate = lastFullMatchDate;
            LastRematchDate = lastRematchDate;
            StateSixCount = stateSixCount;
        }

        public int ProductID { get; }
        public int SellerID { get; }
        public ProductState State { get; }
        public DateTime LastFullMatchDate { get; }
        public DateTime LastRematchDate { get; }
        /// <summary>
        /// The count is held as a byte, so it can only hold 0 to 255, and a caller must narrow any
        /// larger count before passing it in.
        /// </summary>
        public byte StateSixCount { get; }
    }

    /// <summary>A seller a product may be matched at, with its request limits.</summary>
    public class SellerToMatch
    {
        /// <summary>
        /// The short form chains to the full constructor with MatchExists false and Url set to
        /// string.Empty, so a seller built this way never has a null Url.
        /// </summary>
        public SellerToMatch(int sellerID, bool ipHourRequestsExceeded, bool ipMinuteRequestsExceeded, bool globalHourRequestsExceeded, bool globalMinuteRequestsExceeded)
            : this(sellerID, ipHourRequestsExceeded, ipMinuteRequestsExceeded, globalHourRequestsExceeded, globalMinuteRequestsExceeded, false, string.Empty)
        {
        }

        /// <summary>
        /// Each argument is stored as given, so url can be null only when this form is called
        /// directly with null.
        /// </summary>
        public SellerToMatch(int sellerID, bool ipHourRequestsExceeded, bool ipMinuteRequestsExceeded, bool globalHourRequestsExceeded, bool globalMinuteRequestsExceeded, bool matchExists, string url)
        {
            SellerID = sellerID;
            IpHourRequestsExceeded = ipHourRequestsExceeded;
            IpMinuteRequestsExceeded = ipMinuteRequestsExceeded;
            GlobalHourRequestsExceeded = globalHourRequestsExceeded;
            GlobalMinuteRequestsExceeded = globalMinuteRequestsExceeded;
            MatchExists = matchExists;
            Url = url;
        }

        public int SellerID { get; }
        public bool IpHourRequestsExceeded { get; }
        public bool IpMinuteRequestsExceeded { get; }
        public bool GlobalHourRequestsExceeded { get; }
        public bool GlobalMinuteRequestsExceeded { get; }
        public bool MatchExists { get; }
        public string Url { get; }
    }
}
