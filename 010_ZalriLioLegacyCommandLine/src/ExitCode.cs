/*
 * Holds the process exit code so that the first nonzero value set sticks until ResetLock clears
 * it.
 */
using System;
using System.Security.Permissions;

namespace ZalriLio.Legacy.CommandLine
{
    [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey = "0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9")]
    public struct ExitCode
    {
        [CLSCompliant(false)]
        public static ExitCodes Value
        {
            get { return (ExitCodes) Environment.ExitCode; }
            set 
            {
                Type type = typeof(ExitCode);
                // The lock makes the zero check and the write one step across threads.
                lock(type)
                {
                    // Example: after setting 2, setting 5 leaves 2, while setting 0 changes
                    // nothing and keeps the code open.
                    if (Environment.ExitCode == 0)
                    {
                        Environment.ExitCode = (int)value;
                    }
                }
            }
        }

        /// <summary>
        /// Resets the lock that prevents setting the exit code more than once.
        /// </summary>
        /// <remarks>Useful for testing only</remarks>
        public static void ResetLock()
        {
            // Zero is what the setter treats as unset, so the next write takes effect.
            Environment.ExitCode = 0;
        }
    }
}
