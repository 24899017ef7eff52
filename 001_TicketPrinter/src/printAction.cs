namespace TicketPrinter {
/// <summary>
/// Stores the result of the most recent print action, or lack thereof.
/// </summary>
public enum printAction {
	/// <summary>
	/// Cancel is the first member, so a default value means no print action.
	/// </summary>
	Cancel, Print, Preview
}
}
