/*
 * A profile with the fixed name "Native" and a list of supported effects, matching the Name and
 * SupportsEffect members that GameProfileInterface looks up.
 */
using System;
using System.Collections.Generic;

namespace NativeGameDataProvider
{
    public class NativeGameProfile
    {
        List<string> SupportedEffects;

        public NativeGameProfile(params string[] effects)
        {
            SupportedEffects = new List<string>(effects);
        }

        public string Name 
        {
            get { return "Native"; }
        }

        public override string ToString()
        {
            return Name;
        }

        public bool SupportsEffect(string effect)
        {
            // Matching is exact and case-sensitive.
            return SupportedEffects.Contains(effect);
        }
    }
}
