// Stand-in for the Aspose.Words enumerations (a paid library, not used here) that SQL Doc's Word
// producer, WordStyles and project options name.

namespace Aspose.Words
{
    public enum PaperSize
    {
        A3,
        A4,
        A5,
        B4,
        B5,
        Executive,
        Folio,
        Ledger,
        Legal,
        Letter,
        Quarto,
        Statement,
        Tabloid
    }

    public enum StyleIdentifier
    {
        Normal,
        Heading1,
        Heading2,
        Heading3,
        Heading4,
        Heading5,
        Heading6,
        Heading7,
        Heading8,
        Heading9,
        User
    }

    public enum StyleType
    {
        Paragraph,
        Character
    }

    public enum LineStyle
    {
        None,
        Single
    }

    public enum ParagraphAlignment
    {
        Left,
        Center,
        Right
    }

    public enum BreakType
    {
        PageBreak
    }

    public enum SectionStart
    {
        NewPage,
        Continuous
    }

    public enum HeaderFooterType
    {
        HeaderPrimary,
        FooterPrimary
    }
}
