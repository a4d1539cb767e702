/*
 * Holds one read-only static string with a help page address.
 */
namespace ZalviVio.Constants;

public class LinkConstants
{
    public static readonly string HELP_LINK =
        "https://skyciv.com/docs/skyciv-api/plugins/grasshopper/";
}
