namespace Welrano.GartaLor
{
    /// <summary>
    /// Icon of a Message; serialized by name.
    /// </summary>
    public enum MessageIcon
    {
        None,
        Information
    }
}
