/// <summary>
/// ネイティブ機能にアクセスするためのクラス（共通コード）
/// </summary>
public static class NativeUtils
{
    // デバイスタイプ OSから直接取得できない様子なので・・。
    public enum NativeDeviceType
    {
        /// <summary>
        /// Empty is -1 and None is 0, which GetDeviceType returns for unknown names. The models
        /// that follow are numbered upward from 1.
        /// </summary>
        Empty = -1,
        None = 0,
        iPhone,
        iPhone3G,
        iPhone3GS,
        iPhone4,
        iPhone4S,
        iPhone5,
        iPhone5C,
        iPhone5S,
        iPhone6,
        iPhone6Plus,
        iPad,
        iPad2,
        iPad3rd,
        iPad4th,
        iPadAir,
        iPadAir2,
        iPadMini,
        iPadMini2,
        iPadMini3,
        iPod1,
        iPod2,
        iPod3,
        iPod4,
        iPod5,
        iPod6,
    }

    /// <summary>
    /// Maps hardware identifier strings to NativeDeviceType values stored as int. Several
    /// identifiers can share a model; for example, "iPhone3,1", "iPhone3,2" and "iPhone3,3" all map
    /// to iPhone4.
    /// </summary>
    static private System.Collections.Generic.Dictionary<string, int> s_deviceMap = new System.Collections.Generic.Dictionary<string, int>() 
    {    
        { "iPhone1,1" , (int)NativeDeviceType.iPhone}, 
        { "iPhone1,2" , (int)NativeDeviceType.iPhone3G},
        { "iPhone2,1" , (int)NativeDeviceType.iPhone3GS}, 
        { "iPhone3,1" , (int)NativeDeviceType.iPhone4}, 
        { "iPhone3,2" , (int)NativeDeviceType.iPhone4},
        { "iPhone3,3" , (int)NativeDeviceType.iPhone4},
        { "iPhone4,1" , (int)NativeDeviceType.iPhone4S},
        { "iPhone5,1" , (int)NativeDeviceType.iPhone5},
        { "iPhone5,2" , (int)NativeDeviceType.iPhone5}, 
        { "iPhone5,3" , (int)NativeDeviceType.iPhone5C}, 
        { "iPhone5,4" , (int)NativeDeviceType.iPhone5C}, 
        { "iPhone6,1" , (int)NativeDeviceType.iPhone5S}, 
        { "iPhone6,2" , (int)NativeDeviceType.iPhone5S}, 
        { "iPhone7,2" , (int)NativeDeviceType.iPhone6}, 
        { "iPhone7,1" , (int)NativeDeviceType.iPhone6Plus},
		
        { "iPad1,1" , (int)NativeDeviceType.iPad}, 
        { "iPad2,1" , (int)NativeDeviceType.iPad2}, 
        { "iPad2,2" , (int)NativeDeviceType.iPad2}, 
        { "iPad2,3" , (int)NativeDeviceType.iPad2}, 
        { "iPad2,4" , (int)NativeDeviceType.iPad2}, 
        { "iPad3,1" , (int)NativeDeviceType.iPad3rd}, 
        { "iPad3,2" , (int)NativeDeviceType.iPad3rd}, 
        { "iPad3,3" , (int)NativeDeviceType.iPad3rd}, 
        { "iPad3,4" , (int)NativeDeviceType.iPad4th}, 
        { "iPad3,5" , (int)NativeDeviceType.iPad4th}, 
        { "iPad3,6" , (int)NativeDeviceType.iPad4th}, 
        { "iPad4,1" , (int)NativeDeviceType.iPadAir}, 
        { "iPad4,2" , (int)NativeDeviceType.iPadAir}, 
        { "iPad4,3" , (int)NativeDeviceType.iPadAir}, 
        { "iPad5,3" , (int)NativeDeviceType.iPadAir2}, 
        { "iPad5,4" , (int)NativeDeviceType.iPadAir2}, 
        { "iPad2,5" , (int)NativeDeviceType.iPadMini}, 
        { "iPad2,6" , (int)NativeDeviceType.iPadMini}, 
        { "iPad2,7" , (int)NativeDeviceType.iPadMini}, 
        { "iPad4,4" , (int)NativeDeviceType.iPadMini2}, 
        { "iPad4,5" , (int)NativeDeviceType.iPadMini2}, 
        { "iPad4,6" , (int)NativeDeviceType.iPadMini2}, 
        { "iPad4,7" , (int)NativeDeviceType.iPadMini3}, 
        { "iPad4,8" , (int)NativeDeviceType.iPadMini3}, 
        { "iPad4,9" , (int)NativeDeviceType.iPadMini3},
		
        { "iPod1,1" , (int)NativeDeviceType.iPod1},
        { "iPod2," , (int)NativeDeviceType.iPod2},
        { "iPod3,1" , (int)NativeDeviceType.iPod3},
        { "iPod4,1" , (int)NativeDeviceType.iPod4},
        { "iPod5,1" , (int)NativeDeviceType.iPod5},
        { "iPod7,1" , (int)NativeDeviceType.iPod6},
    };

    /// <summary>
    /// Gets the type of the device.
    /// </summary>
    /// <returns>The device type.</returns>
    /// <param name="_deviceName">Device name.</param>
    public static NativeDeviceType GetDeviceType(string _deviceName)
    {
        // Lookup is by exact string, so an unlisted or differently formatted identifier yields
        // None. A null name makes Dictionary.ContainsKey throw ArgumentNullException.
        if (s_deviceMap.ContainsKey(_deviceName) == false)
        {
            return NativeDeviceType.None;
        }

        return (NativeDeviceType)s_deviceMap[_deviceName];
    }


}
