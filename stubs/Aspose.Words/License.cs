// Stand-in for Aspose.Words' License (a paid library, not used here). No licence can be had, so
// SetLicense reads nothing and always refuses: SQL Doc's Word and PDF output stop at this check.
using System;
using System.IO;

namespace Aspose.Words
{
    public class License
    {
        public void SetLicense(Stream stream)
        {
            throw new InvalidOperationException("Word and PDF output need an Aspose.Words licence, which this build does not have.");
        }
    }
}
