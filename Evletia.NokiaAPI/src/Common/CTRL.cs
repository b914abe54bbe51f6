namespace Evletia.NokiaAPI.Common {
  /// <summary>
  /// Control characters are character codes under 32 that cannot be printed 
  /// but are used to provide instructions for use during program execution.
  /// </summary>
  public struct CTRL{
    /// <summary>
    /// Indicates End Of File within serial operations
    /// </summary>
    public const char Z = (char) 26;
    /// <summary>
    /// The escape character
    /// </summary>
    public const char Esc = (char) 27;
  }
}
