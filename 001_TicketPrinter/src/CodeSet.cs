namespace TicketPrinter {
    /// <summary>
    /// Stores the code set.
    /// </summary>
    public enum CodeSet {
        /// <summary>
        /// CodeA is the first member and so the default code set.
        /// </summary>
        CodeA, CodeB
    }
}
