using System.Collections.Generic;

namespace TicketPrinter
{
    /// <summary>
    /// One value set from a custom binding CSV file: its display name and a value for each field.
    /// </summary>
    public class customBinding
    {
        public string description;
        public List<customBindingField> fields = new List<customBindingField>();
    }
}
