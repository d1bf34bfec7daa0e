// Stand-in for the app's native Windows Runtime component NativeMisc (a C++ component that asks the Direct3D
// device for the feature level it supports); the component is not in the repository. Only the member the app
// calls is here, answering for a Direct3D 11 device.
namespace NativeMisc
{
    public static class Direct3D
    {
        /// <summary>The device's feature level as 0xMm00 (0x9100 is 9_1, 0xB000 is 11_0), or -1 when unknown.</summary>
        public static int GetFeatureLevel()
        {
            return 0xB000;
        }
    }
}
