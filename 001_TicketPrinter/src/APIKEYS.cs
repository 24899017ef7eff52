namespace TicketPrinter
{
    /// <summary>
    /// The keys the film database and the film art clients take. No keys are made: both are empty.
    /// </summary>
    public static class APIKEYS
    {
        public static string fanartTV = "";
        public static string themoviedb = "";
    }
}
