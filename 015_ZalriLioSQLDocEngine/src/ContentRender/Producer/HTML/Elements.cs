/*
 * Declares the standard HTML elements as shared static instances. Each field initializer registers
 * its tag in Element's lookup tables, so Element.Get succeeds for these names once Element's
 * static constructor has created an Elements instance.
 */
namespace ZalriLio.SQLDoc.Engine.ContentRender.Producer.HTML
{
    class Elements
    {
        /// <summary>
        /// Both helpers forward to Element's factory; NewEmpty marks the element as empty, so it
        /// renders with a trailing slash when XML-style tags are requested.
        /// </summary>
        private static Element New(string s) { return Element.New(s); }
        private static Element NewEmpty(string s) { return Element.NewEmpty(s); }

        public static readonly Element DIV = New("div");
        public static readonly Element UL = New("ul");
        public static readonly Element LI = New("li");
        public static readonly Element A = New("a");
        public static readonly Element TABLE = New("table");
        public static readonly Element THEAD = New("thead");
        /// <summary>
        /// col, br, img and link are the elements here created empty, so BeginTag(true) writes them
        /// as &lt;col /&gt;, &lt;br /&gt;, &lt;img /&gt; and &lt;link /&gt;.
        /// </summary>
        public static readonly Element COL = NewEmpty("col");
        public static readonly Element TH = New("th");
        public static readonly Element TBODY = New("tbody");
        public static readonly Element TR = New("tr");
        public static readonly Element TD = New("td");
        public static readonly Element SPAN = New("span");
        public static readonly Element P = New("p");
        public static readonly Element PRE = New("pre");
        public static readonly Element CODE = New("code");
        public static readonly Element BR = NewEmpty("br");
        public static readonly Element IMG = NewEmpty("img");
        public static readonly Element LINK = NewEmpty("link");
        public static readonly Element SCRIPT = New("script");
        public static readonly Element BODY = New("body");
        public static readonly Element HEAD = New("head");
        public static readonly Element HTML = New("html");
        public static readonly Element TITLE = New("title");
        public static readonly Element SELECT = New("select");
        public static readonly Element OPTION = New("option");
        public static readonly Element INPUT = New("input");
        public static readonly Element BUTTON = New("button");
        public static readonly Element LABEL = New("label");
        public static readonly Element META = New("meta");
    }
}
