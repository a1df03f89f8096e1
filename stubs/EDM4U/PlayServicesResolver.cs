// Stand-in for EDM4U's Android resolver (assembly Google.JarResolver), which downloads Android
// dependencies inside the Unity editor and can't run here: it prints that it ran.
using System;

namespace GooglePlayServices
{
    public static class PlayServicesResolver
    {
        public static void MenuResolve()
        {
            Console.WriteLine("[Android Resolver] Resolving Android dependencies.");
        }
    }
}
