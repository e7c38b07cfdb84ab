/*
 * Holds protocol and client version constants, fixed edge and distributor endpoints for several
 * environments, and two writable static fields, edgeUri and edgeDistribtorUri, which stay null
 * until assigned.
 */
namespace zenmetor.Telbeto {
    public static class Config {
        /// <summary>
        /// Because these are const, their values are compiled into every assembly that references
        /// them, so changing one requires rebuilding those callers.
        /// </summary>
        public const int protocolVersion = 1;
        public const string clientSdkVersion = "2.34";
        public const string edgeUriStage1 = "edge-stage1.sdk.example:4024";
        public const string edgeUriStage2 = "edge-stage2.sdk.example:4024";
        public const string edgeUriPreProd = "203.0.113.10:4024";
        public const string edgeUriProd = "edge-prod-1.sdk.example:4024";
        public const string edgeDistribtorUriLocal = "lb.local.sdk.example:8015/edgeServer";
        public const string edgeDistribtorUriStage1 = "lb.stage1.sdk.example:8015/edgeServer";
        public const string edgeDistribtorUriStage2 = "lb.stage2.sdk.example:8015/edgeServer";
        public const string edgeDistribtorUriPreProd = "lb.preprod.sdk.example:8015/edgeServer";
        public const string edgeDistribtorUriDev = "lb.dev";
        public const string edgeDistribtorUriTest = "lb.test";
        public const string edgeDistribtorUriLoad = "lb.load";
        public const string edgeDistribtorUriCert = "lb.cert";
        public const string edgeDistribtorUriSub = "lb.sub";
        public const string edgeDistribtorUriProd = "lb.prod";
        /// <summary>
        /// Begins with a dot and equals the tail shared by the full distributor constants, so
        /// appending it to a short prefix such as edgeDistribtorUriDev gives a value of the same
        /// form.
        /// </summary>
        public const string edgeDistribtorUriCommon = ".sdk.example:8015/edgeServer";
        public static string edgeUri;
        public static string edgeDistribtorUri;
    }
}
