/*
 * Gathers host hardware, graphics and device details from SystemInfo into one multi-line report,
 * builds a second line listing every resolution in Screen.resolutions, and writes both to the
 * Unity log. LogSysInfo keeps no state and can be called at any time; each call emits exactly two
 * separate log entries.
 */
using UnityEngine;

public static class SysInfoLogger
{
    public static void LogSysInfo()
    {
        // Placeholders {0} to {27} pair with the 28 arguments below by position, so a new field
        // needs the next index and its argument at the same position in the list.
        string sysInfo = string.Format(
            "SystemInfo: \n" +
                "operatingSystem = {0} \n" +
                "processorType = {1} \n" +
                "processorCount = {2} \n" +
                "systemMemorySize = {3} \n" +
                "graphicsMemorySize = {4} \n" +
                "graphicsDeviceName = {5} \n" +
                "graphicsDeviceVendor = {6} \n" +
                "graphicsDeviceID = {7} \n" +
                "graphicsDeviceVendorID = {8} \n" +
                "graphicsDeviceVersion = {9} \n" +
                "graphicsShaderLevel = {10} \n" +
                "graphicsPixelFillrate = {11} \n" +
                "supportsShadows = {12} \n" +
                "supportsRenderTextures = {13} \n" +
                "supportsImageEffects = {14} \n" +
                "supports3DTextures = {15} \n" +
                "supportsComputeShaders = {16} \n" +
                "supportsInstancing = {17} \n" +
                "supportedRenderTargetCount = {18} \n" +
                "npotSupport = {19} \n" +
                "deviceUniqueIdentifier = {20} \n" +
                "deviceName = {21} \n" +
                "deviceModel = {22} \n" +
                "supportsAccelerometer = {23} \n" +
                "supportsGyroscope = {24} \n" +
                "supportsLocationService = {25} \n" +
                "supportsVibration = {26} \n" +
                "deviceType = {27} \n",
            SystemInfo.operatingSystem,
            SystemInfo.processorType,
            SystemInfo.processorCount,
            SystemInfo.systemMemorySize,
            SystemInfo.graphicsMemorySize,
            SystemInfo.graphicsDeviceName,
            SystemInfo.graphicsDeviceVendor,
            SystemInfo.graphicsDeviceID,
            SystemInfo.graphicsDeviceVendorID,
            SystemInfo.graphicsDeviceVersion,
            SystemInfo.graphicsShaderLevel,
            SystemInfo.graphicsPixelFillrate,
            SystemInfo.supportsShadows,
            SystemInfo.supportsRenderTextures,
            SystemInfo.supportsImageEffects,
            SystemInfo.supports3DTextures,
            SystemInfo.supportsComputeShaders,
            SystemInfo.supportsInstancing,
            SystemInfo.supportedRenderTargetCount,
            SystemInfo.npotSupport,
            SystemInfo.deviceUniqueIdentifier,
            SystemInfo.deviceName,
            SystemInfo.deviceModel,
            SystemInfo.supportsAccelerometer,
            SystemInfo.supportsGyroscope,
            SystemInfo.supportsLocationService,
            SystemInfo.supportsVibration,
            SystemInfo.deviceType);

		// Each resolution becomes "[width x height @ refreshRate]" with no spaces, e.g. 1920, 1080
		// and 60 give "[1920x1080@60]". Entries are joined with no separator, and an empty list
		// leaves only the header.
		string resolutions = "Resolutions:\n"; 
		foreach (Resolution resolution in Screen.resolutions){
			resolutions += "[" + resolution.width + "x" + resolution.height + "@" + resolution.refreshRate + "]"; 
		}
		// The two strings are logged separately, so the resolutions appear as their own entry
		// after the SystemInfo report.
		Debug.Log(sysInfo);
		Debug.Log(resolutions);
    }
}
