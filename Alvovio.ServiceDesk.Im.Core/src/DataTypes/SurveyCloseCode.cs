/*
 * Lists the two ways a survey can close: completed or timed out.
 */
namespace Alvovio.ServiceDesk.Im.Core.DataTypes
{
    public enum SurveyCloseCode
    {
        Completed,
        TimedOut
    }
}
