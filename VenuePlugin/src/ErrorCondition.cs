/*
 * The error conditions the store plugin distinguishes, from connectivity faults to general errors.
 */
namespace Welrano.RCPlugin.Venue
{
    public enum ErrorCondition
    {
        NoInternetConnection,
        SystemError,
        SystemUnresponsive,
        DownForMaintenance,
        IncorrectClockOrDate,
        TitleCountError,
        GeneralError
    }
}
