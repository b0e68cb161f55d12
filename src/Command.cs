/// <summary>
/// Callback signature for a command, taking its arguments as strings.
/// </summary>
public delegate void CommandHandler(string[] args);
