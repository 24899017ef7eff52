namespace TicketPrinter {
    using System;

    /// <summary>
    /// Stores the options passed when TicketMaker is started (if any).
    /// </summary>
    public struct StartupOptions {
        /// <summary>
        /// Plain value type, so fields default to false, zero and null when no startup options are
        /// given.
        /// </summary>
        public Boolean startupFileLoaded,
                       startPrintJob,
                       exitafterprint;
        /// <summary>
        /// Number of tickets to print when a print job is started from the options.
        /// </summary>
        public int     parameterPrintQuantity;
        public String  parameterPrinter,
                       parameterPageLayout,
                       paramaterTicketFile,
                       parameterimdbid,
                       parametermoviename;
        public Boolean showNotifications;
    }
}
