/*
 * Identifies a seller at a local store and flags whether more store details are still needed.
 */
using System;


namespace WeldeMex.WelleRix.Types
{
    public class LocalSeller
    {
        int sellerID;
        string localStoreID;
        bool needAdditionalStoreInforamtion;

        public int SellerID
        {
            get { return sellerID; }
            set { sellerID = value; }
        }
        public string LocalStoreID
        {
            get { return localStoreID; }
            set { localStoreID = value; }
        }

        /// <summary>
        /// Starts with seller 0, an empty store id and the flag true, so a new instance asks for
        /// more store information until told otherwise.
        /// </summary>
        public LocalSeller()
        {
            this.sellerID = 0;
            this.localStoreID = String.Empty;
            this.needAdditionalStoreInforamtion = true;
        }

        public bool NeedAdditionalStoreInformation
        {
            get { return this.needAdditionalStoreInforamtion; }
            set { this.needAdditionalStoreInforamtion = value; }
        }
    }
}
