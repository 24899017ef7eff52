namespace TicketPrinter {
/// <summary>
/// Store information about each custom binding, such as the human-readable name and GUID (stored as a string).
/// </summary>
public struct customBindingField {
	/// <summary>
	/// The guid is kept as a string rather than a Guid value.
	/// </summary>
	public string binding, description, guid, value;
	/// <summary>
	/// Selects how value is read: plain text, image URL, local image or date and time.
	/// </summary>
	public customBindingType type;
}
/// <summary>
/// Supported value types for custom bindings.
/// </summary>
public enum customBindingType {
	String, ImageURL, LocalImage, Datetime
}
}
