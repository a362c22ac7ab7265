/*
 * Two exceptions with fixed messages: one for an inactive platform, and one that AdsCenter's load
 * methods throw when no provider exists.
 */
using System;

namespace AlreNor.Services.ExternalServices.Ads
{
    public class InactivePlatformException : Exception
    {
        public InactivePlatformException() : base("THE CURRENT PLATFORM IS NOT ACTIVE")
        {
            
        }
    }

    public class ProviderNotSetupException : Exception
    {
        public ProviderNotSetupException() : base("YOU DO NOT SETUP ANY PROVIDER, DON'T TRY TO USE SOMETHING THAT DOESN'T EXIST. IT'S BAD")
        {
            
        }
    }
}
