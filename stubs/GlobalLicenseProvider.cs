// Stand-in for the maker's licence provider, which cannot be had: it never grants a licence, so
// UserInterfaceManager.CheckLicense always finds the library unlicensed.
using System;
using System.ComponentModel;

namespace EvroVio.UI
{
    public class GlobalLicenseProvider : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            if (allowExceptions)
            {
                throw new LicenseException(type, instance);
            }
            return null;
        }
    }
}
