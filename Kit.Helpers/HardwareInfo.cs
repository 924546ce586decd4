/*
 * A provider reads individual machine identifiers; the service exposes that provider and returns
 * an operating system summary and a single hardware ID string.
 */
namespace Kit.Helpers;

public interface IHardwareInfoProvider
{
    string GetProcessorId();
    string GetBoardSerial();
    string GetMacAddress();
    string GetMachineName();
}

public interface IHardwareInfoService
{
    IHardwareInfoProvider Provider { get; }
    OperatingSystemInfo GetOperatingSystemInfo();
    string GetHardwareId();
}
