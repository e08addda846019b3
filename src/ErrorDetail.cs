using System;

namespace Omron.Cxmw.Modules.Ppp
{
    /// <summary>
    /// Detail codes of <see cref="PppException"/>.
    /// </summary>
    [Flags]
    public enum ErrorDetail : uint
    {
        MODULE_INTERNAL = 1,
        OSERR = 2,
        CALLING_SEQUENCE = 4
    }
}
