/*
 * Declares a contract for sending a crash report with a boolean result.
 */
namespace Cyberen.CrashReporting
{
    public interface IReportSender
    {
        bool SendReport(CrashReport report);
    }
}
