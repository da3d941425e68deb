namespace Tracking
{
    /// <summary>Event names, actions and sources of the sale panels' tracking.</summary>
    public static class TrackingConst
    {
        public const string GiftBox_Event = "giftBox";
        public const string GiftBox_BoxShow_Action = "0";
        public const string GiftBox_GiftBuy_Action = "1";

        public const string SpringSale_MainUI_Show_Action = "0";
        public const string SpringSale_MainUI_Close_Action = "1";
        public const string SpringSale_MainUI_Help_Action = "2";
        public const string SpringSale_MainUI_Pay_Action = "3";

        public const string SpringSale_Preopen_UI_Show_Action = "0";
        public const string SpringSale_Preopen_UI_Close_Action = "1";

        public const string SpringSale_TreeInfo_Show_Action = "0";
        public const string SpringSale_TreeInfo_Close_Action = "1";
        public const string SpringSale_TreeInfo_Source_Entry = "entry";
        public const string SpringSale_TreeInfo_Source_MainUI = "mainUI";
    }
}
