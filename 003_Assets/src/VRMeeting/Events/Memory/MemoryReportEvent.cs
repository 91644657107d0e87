/*
 * Carries one MemInfoUtil.MemoryInfoReport. Field initializers run before the constructor body, so
 * the passed report replaces the initial zero-argument report.
 */
namespace VRMeeting.Events.Memory
{
    public class MemoryReportEvent
    {
        public readonly MemInfoUtil.MemoryInfoReport theReport = new MemInfoUtil.MemoryInfoReport(0,0,0);

        public MemoryReportEvent(MemInfoUtil.MemoryInfoReport theReport)
        {
            this.theReport = theReport;
        }
    }
}
