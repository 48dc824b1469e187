/*
 * Holds the four int step codes for LinkMobile's mode field, from number entry to OTP submission.
 */
namespace net.syronix.globalboard
{
    public static class ActNames
    {
		public const int UserConMgmtMobLinkMode_EnterMobile = 1;
        public const int UserConMgmtMobLinkMode_GeneratingOtp = 2;
        public const int UserConMgmtMobLinkMode_OtpEntering = 3;
        public const int UserConMgmtMobLinkMode_Submitting = 4;
    }
}
