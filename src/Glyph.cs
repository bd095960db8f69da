/*
 * Named string constants each hold one Unicode character from the private-use range, so callers
 * refer to icons by name rather than by raw code point.
 */
namespace Vellenor;

internal static class Glyph
{
    public const string Mail = "\uE715";
    public const string Compose = "\uE70F";
    public const string Sync = "\uE895";
    public const string AddPerson = "\uE8FA";
    public const string Settings = "\uE713";
    public const string Contact = "\uE77B";
    public const string Calendar = "\uE787";
    public const string Files = "\uE8B7";
    /// <summary>
    /// Folder holds the same character as Files, so both names give the same icon.
    /// </summary>
    public const string Folder = "\uE8B7";
    public const string Search = "\uE721";
    public const string Attach = "\uE723";
    public const string Addin = "\uEA86";
    public const string Star = "\uE735";
    public const string Warning = "\uE7BA";
    public const string Check = "\uE73E";
    public const string Healthy = "\uEC61";
    public const string Down = "\uE70D";
    public const string Right = "\uE76C";
    public const string Left = "\uE76B";
    /// <summary>
    /// Back and Forward reuse the characters of Left and Right, so each pair renders alike.
    /// </summary>
    public const string Back = "\uE76B";
    public const string Forward = "\uE76C";
    public const string Reply = "\uE97A";
    public const string ReplyAll = "\uE8C2";
    public const string ForwardMail = "\uE72D";
    public const string Print = "\uE749";
    public const string Delete = "\uE74D";
    public const string Add = "\uE710";
    public const string Open = "\uE8E5";
    /// <summary>
    /// Calendar2 holds a different character from Calendar, so the two names are not
    /// interchangeable.
    /// </summary>
    public const string Calendar2 = "\uE163";
    public const string Unstar = "\uE8D9";
    public const string People = "\uE716";
}
