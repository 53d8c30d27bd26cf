/*
 * Operations only APS3 managers provide; RunCommandAps3Only casts the manager to this interface
 * and refuses commands otherwise.
 */
using System.Collections;

namespace APS_UI
{
    interface IAps3FuncManger
    {
        string GetCodeVersion();
        void IdentifyConnectedDeviceIfAvailable();
        void UpdateHwNameIfAvailable(string devName);
        bool UpdateApsFpgaVersion(string svfFile);
        void UpdateLedsIfAvailable(BitArray platformSignals);
    }
}
