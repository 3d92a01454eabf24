/// <summary>
/// Receives a queried file's bytes together with its name.
/// </summary>
public delegate void FileQueryCallback(byte[] fileBytes, string fileName);
