/*
 * Operating system summary returned by IHardwareInfoService.GetOperatingSystemInfo.
 */
namespace Kit.Helpers;

public class OperatingSystemInfo
{
}
