// Stand-in for Aspose.Words.Saving (a paid library, not used here): the save options SQL Doc's
// Word producer picks for .docx/.doc and PDF output. Document.Save refuses them all.

namespace Aspose.Words.Saving
{
    public enum OoxmlCompliance
    {
        Ecma376_2006,
        Iso29500_2008_Transitional
    }

    public abstract class SaveOptions
    {
        public string TempFolder { get; set; }
    }

    public class OoxmlSaveOptions : SaveOptions
    {
        public OoxmlCompliance Compliance { get; set; }
    }

    public class PdfSaveOptions : SaveOptions
    {
    }
}
