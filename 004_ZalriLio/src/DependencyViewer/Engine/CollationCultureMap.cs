/*
 * Resolves a collation name to a CultureInfo through one fixed table shared by the whole process.
 * GetMap builds the single instance on its first call under a lock, and the private constructor
 * fills a Hashtable with 753 Collation records keyed by collation name. The indexer looks a name
 * up and turns the stored number into a new CultureInfo. When the name is absent, it falls back to
 * the calling thread's CurrentUICulture. After construction the table is only read, so callers get
 * the instance from GetMap and then index it without further coordination.
 */
using System.Collections;
using System.Globalization;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// Sealed and internal, with a private constructor. Instances are created only inside this
    /// class, and GetMap hands every caller the same one. Each instance holds a single Hashtable
    /// and no other mutable state.
    /// </summary>
    internal sealed class CollationCultureMap
    {
        /// <summary>
        /// Maps a collation name to a culture. For example, this["Czech_CI_AS"] finds the Collation
        /// stored with 1029 and returns new CultureInfo(1029). this["czech_ci_as"] finds nothing,
        /// because string keys compare as exact, case-sensitive text, so it returns
        /// CultureInfo.CurrentUICulture instead. The getter never writes to m_Map.
        /// </summary>
        internal CultureInfo this[string collationName]
        {
            // There is no setter. The table is fixed once the constructor finishes, and callers
            // cannot add or replace names through this indexer.
            get
            {
                // Hashtable's indexer returns null for a key it does not hold rather than
                // throwing, and the as cast also turns any non-Collation value into null, so one
                // null test covers both cases. A null collationName behaves differently: Hashtable
                // rejects null keys with ArgumentNullException, which reaches the caller uncaught.
                Collation collation = m_Map[collationName] as Collation;

                // Only names stored with exactly the same case and suffix order take this branch.
                // "Czech_CI_AS_WS_KS" misses, because the table stores only "Czech_CI_AS_KS_WS".
                if (collation != null)
                {
                    // Builds a fresh CultureInfo from the stored number on every call, so callers
                    // never share an object through this indexer. The CultureInfo(int) constructor
                    // throws CultureNotFoundException when the runtime does not know the number,
                    // and this getter does not catch it. An unsupported stored number therefore
                    // surfaces as an exception, not as the fallback culture.
                    return new CultureInfo(collation.LCID);
                }

                // Reached only when the name is missing from the table. CurrentUICulture belongs
                // to the calling thread at the moment of the call, so the same unknown name can
                // give different cultures on different threads, or after a thread changes its UI
                // culture.
                return CultureInfo.CurrentUICulture;
            }
        }
        /// <summary>
        /// Immutable record that pairs a collation name with the number the indexer passes to
        /// CultureInfo. Both values are fixed by the constructor, and the properties have no
        /// setters, so a record in the shared table cannot change after it is added.
        /// </summary>
        internal class Collation
        {
            /// <summary>
            /// Stores the values as given, with no validation. A number the runtime cannot turn
            /// into a culture is noticed only later, when the indexer calls new CultureInfo with
            /// it.
            /// </summary>
            internal Collation(string name, int LCID)
            {
                Name = name;
                // The parameter has the same name as the property, so this. is required here. A
                // bare LCID = LCID would assign the parameter to itself and leave the property at
                // its default of 0.
                this.LCID = LCID;
            }

	        /// <summary>
	        /// Read by the indexer and handed to new CultureInfo. Entries that hold the same number
	        /// resolve to equal cultures whatever their names.
	        /// </summary>
	        internal int LCID { get; }

	        /// <summary>
	        /// Set from the constructor's first argument. The indexer finds entries by their
	        /// Hashtable key and does not read this property.
	        /// </summary>
	        internal string Name { get; }
        }

        /// <summary>
        /// The one shared instance, created lazily by GetMap; it stays null until the first call
        /// that constructs successfully. It is read and written only inside GetMap's lock.
        /// </summary>
        private static CollationCultureMap s_Map;

        /// <summary>
        /// Keys are collation name strings and values are Collation records. The field is typed as
        /// the non-generic IDictionary, so values come back as object and the indexer has to cast
        /// them with as. The constructor is the only code shown that writes to it.
        /// </summary>
        private readonly IDictionary m_Map;

        /// <summary>
        /// Runs once per successful initialization in GetMap. If any Add throws, the exception
        /// leaves GetMap before s_Map is assigned. The field then stays null, and the next GetMap
        /// call rebuilds the whole table from scratch.
        /// </summary>
        private CollationCultureMap()
        {
            // Hashtable compares string keys with ordinary string equality, which is
            // case-sensitive. It allows several readers at once as long as no writer is active,
            // and no code shown writes to it after this constructor returns.
            m_Map = new Hashtable();

            // Albanian group, with every name stored as 1052. The 17 entries follow a layout the
            // later groups repeat down to the Vietnamese one. There is a BIN name, then CI and CS
            // variants, each split into AI and AS, and each of those bare or with _WS, _KS or
            // _KS_WS. That gives 1 + 2×2×4 = 17 names sharing one number. Hashtable.Add throws
            // ArgumentException on a repeated key, so any new name must not duplicate one already
            // added.
            m_Map.Add("Albanian_BIN", new Collation("Albanian_BIN", 1052));
            m_Map.Add("Albanian_CI_AI", new Collation("Albanian_CI_AI", 1052));
            m_Map.Add("Albanian_CI_AI_WS", new Collation("Albanian_CI_AI_WS", 1052));
            m_Map.Add("Albanian_CI_AI_KS", new Collation("Albanian_CI_AI_KS", 1052));
            m_Map.Add("Albanian_CI_AI_KS_WS", new Collation("Albanian_CI_AI_KS_WS", 1052));
            m_Map.Add("Albanian_CI_AS", new Collation("Albanian_CI_AS", 1052));
            m_Map.Add("Albanian_CI_AS_WS", new Collation("Albanian_CI_AS_WS", 1052));
            m_Map.Add("Albanian_CI_AS_KS", new Collation("Albanian_CI_AS_KS", 1052));
            m_Map.Add("Albanian_CI_AS_KS_WS", new Collation("Albanian_CI_AS_KS_WS", 1052));
            m_Map.Add("Albanian_CS_AI", new Collation("Albanian_CS_AI", 1052));
            m_Map.Add("Albanian_CS_AI_WS", new Collation("Albanian_CS_AI_WS", 1052));
            m_Map.Add("Albanian_CS_AI_KS", new Collation("Albanian_CS_AI_KS", 1052));
            m_Map.Add("Albanian_CS_AI_KS_WS", new Collation("Albanian_CS_AI_KS_WS", 1052));
            m_Map.Add("Albanian_CS_AS", new Collation("Albanian_CS_AS", 1052));
            m_Map.Add("Albanian_CS_AS_WS", new Collation("Albanian_CS_AS_WS", 1052));
            m_Map.Add("Albanian_CS_AS_KS", new Collation("Albanian_CS_AS_KS", 1052));
            m_Map.Add("Albanian_CS_AS_KS_WS", new Collation("Albanian_CS_AS_KS_WS", 1052));
            // Arabic group, with all 17 names stored as 1025. For example, this["Arabic_CS_AI_KS"]
            // returns new CultureInfo(1025). Suffixes appear only in the order case, accent, kana,
            // width, so a name such as "Arabic_AI_CS" is absent and falls back to
            // CurrentUICulture.
            m_Map.Add("Arabic_BIN", new Collation("Arabic_BIN", 1025));
            m_Map.Add("Arabic_CI_AI", new Collation("Arabic_CI_AI", 1025));
            m_Map.Add("Arabic_CI_AI_WS", new Collation("Arabic_CI_AI_WS", 1025));
            m_Map.Add("Arabic_CI_AI_KS", new Collation("Arabic_CI_AI_KS", 1025));
            m_Map.Add("Arabic_CI_AI_KS_WS", new Collation("Arabic_CI_AI_KS_WS", 1025));
            m_Map.Add("Arabic_CI_AS", new Collation("Arabic_CI_AS", 1025));
            m_Map.Add("Arabic_CI_AS_WS", new Collation("Arabic_CI_AS_WS", 1025));
            m_Map.Add("Arabic_CI_AS_KS", new Collation("Arabic_CI_AS_KS", 1025));
            m_Map.Add("Arabic_CI_AS_KS_WS", new Collation("Arabic_CI_AS_KS_WS", 1025));
            m_Map.Add("Arabic_CS_AI", new Collation("Arabic_CS_AI", 1025));
            m_Map.Add("Arabic_CS_AI_WS", new Collation("Arabic_CS_AI_WS", 1025));
            m_Map.Add("Arabic_CS_AI_KS", new Collation("Arabic_CS_AI_KS", 1025));
            m_Map.Add("Arabic_CS_AI_KS_WS", new Collation("Arabic_CS_AI_KS_WS", 1025));
            m_Map.Add("Arabic_CS_AS", new Collation("Arabic_CS_AS", 1025));
            m_Map.Add("Arabic_CS_AS_WS", new Collation("Arabic_CS_AS_WS", 1025));
            m_Map.Add("Arabic_CS_AS_KS", new Collation("Arabic_CS_AS_KS", 1025));
            m_Map.Add("Arabic_CS_AS_KS_WS", new Collation("Arabic_CS_AS_KS_WS", 1025));
            // Chinese_PRC group, stored as 2052. Lookups match whole keys, not prefixes.
            // "Chinese_PRC_CI_AS" lands here, while "Chinese_PRC_Stroke_CI_AS" is a separate key
            // in the next group. A name that only starts with "Chinese_PRC" and matches neither
            // falls back.
            m_Map.Add("Chinese_PRC_BIN", new Collation("Chinese_PRC_BIN", 2052));
            m_Map.Add("Chinese_PRC_CI_AI", new Collation("Chinese_PRC_CI_AI", 2052));
            m_Map.Add("Chinese_PRC_CI_AI_WS", new Collation("Chinese_PRC_CI_AI_WS", 2052));
            m_Map.Add("Chinese_PRC_CI_AI_KS", new Collation("Chinese_PRC_CI_AI_KS", 2052));
            m_Map.Add("Chinese_PRC_CI_AI_KS_WS", new Collation("Chinese_PRC_CI_AI_KS_WS", 2052));
            m_Map.Add("Chinese_PRC_CI_AS", new Collation("Chinese_PRC_CI_AS", 2052));
            m_Map.Add("Chinese_PRC_CI_AS_WS", new Collation("Chinese_PRC_CI_AS_WS", 2052));
            m_Map.Add("Chinese_PRC_CI_AS_KS", new Collation("Chinese_PRC_CI_AS_KS", 2052));
            m_Map.Add("Chinese_PRC_CI_AS_KS_WS", new Collation("Chinese_PRC_CI_AS_KS_WS", 2052));
            m_Map.Add("Chinese_PRC_CS_AI", new Collation("Chinese_PRC_CS_AI", 2052));
            m_Map.Add("Chinese_PRC_CS_AI_WS", new Collation("Chinese_PRC_CS_AI_WS", 2052));
            m_Map.Add("Chinese_PRC_CS_AI_KS", new Collation("Chinese_PRC_CS_AI_KS", 2052));
            m_Map.Add("Chinese_PRC_CS_AI_KS_WS", new Collation("Chinese_PRC_CS_AI_KS_WS", 2052));
            m_Map.Add("Chinese_PRC_CS_AS", new Collation("Chinese_PRC_CS_AS", 2052));
            m_Map.Add("Chinese_PRC_CS_AS_WS", new Collation("Chinese_PRC_CS_AS_WS", 2052));
            m_Map.Add("Chinese_PRC_CS_AS_KS", new Collation("Chinese_PRC_CS_AS_KS", 2052));
            m_Map.Add("Chinese_PRC_CS_AS_KS_WS", new Collation("Chinese_PRC_CS_AS_KS_WS", 2052));
            // Chinese_PRC_Stroke group, stored as 133124. This differs from the plain Chinese_PRC
            // group's 2052, so the two families can resolve to different cultures even though
            // their names share a prefix. The indexer passes the value straight to new
            // CultureInfo(int), so if the runtime rejects it, the exception surfaces there.
            m_Map.Add("Chinese_PRC_Stroke_BIN", new Collation("Chinese_PRC_Stroke_BIN", 133124));
            m_Map.Add("Chinese_PRC_Stroke_CI_AI", new Collation("Chinese_PRC_Stroke_CI_AI", 133124));
            m_Map.Add("Chinese_PRC_Stroke_CI_AI_WS", new Collation("Chinese_PRC_Stroke_CI_AI_WS", 133124));
            m_Map.Add("Chinese_PRC_Stroke_CI_AI_KS", new Collation("Chinese_PRC_Stroke_CI_AI_KS", 133124));
            m_Map.Add("Chinese_PRC_Stroke_CI_AI_KS_WS", new Collation("Chinese_PRC_Stroke_CI_AI_KS_WS", 133124));
            m_Map.Add("Chinese_PRC_Stroke_CI_AS", new Collation("Chinese_PRC_Stroke_CI_AS", 133124));
            m_Map.Add("Chinese_PRC_Stroke_CI_AS_WS", new Collation("Chinese_PRC_Stroke_CI_AS_WS", 133124));
            m_Map.Add("Chinese_PRC_Stroke_CI_AS_KS", new Collation("Chinese_PRC_Stroke_CI_AS_KS", 133124));
            m_Map.Add("Chinese_PRC_Stroke_CI_AS_KS_WS", new Collation("Chinese_PRC_Stroke_CI_AS_KS_WS", 133124));
            m_Map.Add("Chinese_PRC_Stroke_CS_AI", new Collation("Chinese_PRC_Stroke_CS_AI", 133124));
            m_Map.Add("Chinese_PRC_Stroke_CS_AI_WS", new Collation("Chinese_PRC_Stroke_CS_AI_WS", 133124));
            m_Map.Add("Chinese_PRC_Stroke_CS_AI_KS", new Collation("Chinese_PRC_Stroke_CS_AI_KS", 133124));
            m_Map.Add("Chinese_PRC_Stroke_CS_AI_KS_WS", new Collation("Chinese_PRC_Stroke_CS_AI_KS_WS", 133124));
            m_Map.Add("Chinese_PRC_Stroke_CS_AS", new Collation("Chinese_PRC_Stroke_CS_AS", 133124));
            m_Map.Add("Chinese_PRC_Stroke_CS_AS_WS", new Collation("Chinese_PRC_Stroke_CS_AS_WS", 133124));
            m_Map.Add("Chinese_PRC_Stroke_CS_AS_KS", new Collation("Chinese_PRC_Stroke_CS_AS_KS", 133124));
            m_Map.Add("Chinese_PRC_Stroke_CS_AS_KS_WS", new Collation("Chinese_PRC_Stroke_CS_AS_KS_WS", 133124));
            // Chinese_Taiwan_Bopomofo group, stored as 197636, which is distinct from the 1028
            // used by the Chinese_Taiwan_Stroke group after it. Tracing
            // this["Chinese_Taiwan_Bopomofo_BIN"]: the table hits, and the indexer calls new
            // CultureInfo(197636). If the runtime does not recognize that number, the constructor
            // throws and the indexer passes the exception on.
            m_Map.Add("Chinese_Taiwan_Bopomofo_BIN", new Collation("Chinese_Taiwan_Bopomofo_BIN", 197636));
            m_Map.Add("Chinese_Taiwan_Bopomofo_CI_AI", new Collation("Chinese_Taiwan_Bopomofo_CI_AI", 197636));
            m_Map.Add("Chinese_Taiwan_Bopomofo_CI_AI_WS", new Collation("Chinese_Taiwan_Bopomofo_CI_AI_WS", 197636));
            m_Map.Add("Chinese_Taiwan_Bopomofo_CI_AI_KS", new Collation("Chinese_Taiwan_Bopomofo_CI_AI_KS", 197636));
            m_Map.Add("Chinese_Taiwan_Bopomofo_CI_AI_KS_WS", new Collation("Chinese_Taiwan_Bopomofo_CI_AI_KS_WS", 197636));
            m_Map.Add("Chinese_Taiwan_Bopomofo_CI_AS", new Collation("Chinese_Taiwan_Bopomofo_CI_AS", 197636));
            m_Map.Add("Chinese_Taiwan_Bopomofo_CI_AS_WS", new Collation("Chinese_Taiwan_Bopomofo_CI_AS_WS", 197636));
            m_Map.Add("Chinese_Taiwan_Bopomofo_CI_AS_KS", new Collation("Chinese_Taiwan_Bopomofo_CI_AS_KS", 197636));
            m_Map.Add("Chinese_Taiwan_Bopomofo_CI_AS_KS_WS", new Collation("Chinese_Taiwan_Bopomofo_CI_AS_KS_WS", 197636));
            m_Map.Add("Chinese_Taiwan_Bopomofo_CS_AI", new Collation("Chinese_Taiwan_Bopomofo_CS_AI", 197636));
            m_Map.Add("Chinese_Taiwan_Bopomofo_CS_AI_WS", new Collation("Chinese_Taiwan_Bopomofo_CS_AI_WS", 197636));
            m_Map.Add("Chinese_Taiwan_Bopomofo_CS_AI_KS", new Collation("Chinese_Taiwan_Bopomofo_CS_AI_KS", 197636));
            m_Map.Add("Chinese_Taiwan_Bopomofo_CS_AI_KS_WS", new Collation("Chinese_Taiwan_Bopomofo_CS_AI_KS_WS", 197636));
            m_Map.Add("Chinese_Taiwan_Bopomofo_CS_AS", new Collation("Chinese_Taiwan_Bopomofo_CS_AS", 197636));
            m_Map.Add("Chinese_Taiwan_Bopomofo_CS_AS_WS", new Collation("Chinese_Taiwan_Bopomofo_CS_AS_WS", 197636));
            m_Map.Add("Chinese_Taiwan_Bopomofo_CS_AS_KS", new Collation("Chinese_Taiwan_Bopomofo_CS_AS_KS", 197636));
            m_Map.Add("Chinese_Taiwan_Bopomofo_CS_AS_KS_WS", new Collation("Chinese_Taiwan_Bopomofo_CS_AS_KS_WS", 197636));
            // Chinese_Taiwan_Stroke group, stored as 1028. The pairing differs from the PRC
            // families: here the Stroke names carry the smaller number and the Bopomofo names the
            // larger. The lookup only matches exact strings, so nothing depends on that pattern.
            m_Map.Add("Chinese_Taiwan_Stroke_BIN", new Collation("Chinese_Taiwan_Stroke_BIN", 1028));
            m_Map.Add("Chinese_Taiwan_Stroke_CI_AI", new Collation("Chinese_Taiwan_Stroke_CI_AI", 1028));
            m_Map.Add("Chinese_Taiwan_Stroke_CI_AI_WS", new Collation("Chinese_Taiwan_Stroke_CI_AI_WS", 1028));
            m_Map.Add("Chinese_Taiwan_Stroke_CI_AI_KS", new Collation("Chinese_Taiwan_Stroke_CI_AI_KS", 1028));
            m_Map.Add("Chinese_Taiwan_Stroke_CI_AI_KS_WS", new Collation("Chinese_Taiwan_Stroke_CI_AI_KS_WS", 1028));
            m_Map.Add("Chinese_Taiwan_Stroke_CI_AS", new Collation("Chinese_Taiwan_Stroke_CI_AS", 1028));
            m_Map.Add("Chinese_Taiwan_Stroke_CI_AS_WS", new Collation("Chinese_Taiwan_Stroke_CI_AS_WS", 1028));
            m_Map.Add("Chinese_Taiwan_Stroke_CI_AS_KS", new Collation("Chinese_Taiwan_Stroke_CI_AS_KS", 1028));
            m_Map.Add("Chinese_Taiwan_Stroke_CI_AS_KS_WS", new Collation("Chinese_Taiwan_Stroke_CI_AS_KS_WS", 1028));
            m_Map.Add("Chinese_Taiwan_Stroke_CS_AI", new Collation("Chinese_Taiwan_Stroke_CS_AI", 1028));
            m_Map.Add("Chinese_Taiwan_Stroke_CS_AI_WS", new Collation("Chinese_Taiwan_Stroke_CS_AI_WS", 1028));
            m_Map.Add("Chinese_Taiwan_Stroke_CS_AI_KS", new Collation("Chinese_Taiwan_Stroke_CS_AI_KS", 1028));
            m_Map.Add("Chinese_Taiwan_Stroke_CS_AI_KS_WS", new Collation("Chinese_Taiwan_Stroke_CS_AI_KS_WS", 1028));
            m_Map.Add("Chinese_Taiwan_Stroke_CS_AS", new Collation("Chinese_Taiwan_Stroke_CS_AS", 1028));
            m_Map.Add("Chinese_Taiwan_Stroke_CS_AS_WS", new Collation("Chinese_Taiwan_Stroke_CS_AS_WS", 1028));
            m_Map.Add("Chinese_Taiwan_Stroke_CS_AS_KS", new Collation("Chinese_Taiwan_Stroke_CS_AS_KS", 1028));
            m_Map.Add("Chinese_Taiwan_Stroke_CS_AS_KS_WS", new Collation("Chinese_Taiwan_Stroke_CS_AS_KS_WS", 1028));
            // Croatian group, stored as 1050. The SQL_Croatian_CP1250 entries near the end reuse
            // 1050, so this["Croatian_CI_AS"] and this["SQL_Croatian_CP1250_CI_AS"] both yield new
            // CultureInfo(1050). The results are separate objects that compare equal as cultures.
            m_Map.Add("Croatian_BIN", new Collation("Croatian_BIN", 1050));
            m_Map.Add("Croatian_CI_AI", new Collation("Croatian_CI_AI", 1050));
            m_Map.Add("Croatian_CI_AI_WS", new Collation("Croatian_CI_AI_WS", 1050));
            m_Map.Add("Croatian_CI_AI_KS", new Collation("Croatian_CI_AI_KS", 1050));
            m_Map.Add("Croatian_CI_AI_KS_WS", new Collation("Croatian_CI_AI_KS_WS", 1050));
            m_Map.Add("Croatian_CI_AS", new Collation("Croatian_CI_AS", 1050));
            m_Map.Add("Croatian_CI_AS_WS", new Collation("Croatian_CI_AS_WS", 1050));
            m_Map.Add("Croatian_CI_AS_KS", new Collation("Croatian_CI_AS_KS", 1050));
            m_Map.Add("Croatian_CI_AS_KS_WS", new Collation("Croatian_CI_AS_KS_WS", 1050));
            m_Map.Add("Croatian_CS_AI", new Collation("Croatian_CS_AI", 1050));
            m_Map.Add("Croatian_CS_AI_WS", new Collation("Croatian_CS_AI_WS", 1050));
            m_Map.Add("Croatian_CS_AI_KS", new Collation("Croatian_CS_AI_KS", 1050));
            m_Map.Add("Croatian_CS_AI_KS_WS", new Collation("Croatian_CS_AI_KS_WS", 1050));
            m_Map.Add("Croatian_CS_AS", new Collation("Croatian_CS_AS", 1050));
            m_Map.Add("Croatian_CS_AS_WS", new Collation("Croatian_CS_AS_WS", 1050));
            m_Map.Add("Croatian_CS_AS_KS", new Collation("Croatian_CS_AS_KS", 1050));
            m_Map.Add("Croatian_CS_AS_KS_WS", new Collation("Croatian_CS_AS_KS_WS", 1050));
            // Cyrillic_General group, stored as 1049. No SQL_-prefixed entry below carries 1049.
            // The SQL_Latin1_General_CP1251 names are stored as 1033, so they resolve like
            // Latin1_General rather than like this group.
            m_Map.Add("Cyrillic_General_BIN", new Collation("Cyrillic_General_BIN", 1049));
            m_Map.Add("Cyrillic_General_CI_AI", new Collation("Cyrillic_General_CI_AI", 1049));
            m_Map.Add("Cyrillic_General_CI_AI_WS", new Collation("Cyrillic_General_CI_AI_WS", 1049));
            m_Map.Add("Cyrillic_General_CI_AI_KS", new Collation("Cyrillic_General_CI_AI_KS", 1049));
            m_Map.Add("Cyrillic_General_CI_AI_KS_WS", new Collation("Cyrillic_General_CI_AI_KS_WS", 1049));
            m_Map.Add("Cyrillic_General_CI_AS", new Collation("Cyrillic_General_CI_AS", 1049));
            m_Map.Add("Cyrillic_General_CI_AS_WS", new Collation("Cyrillic_General_CI_AS_WS", 1049));
            m_Map.Add("Cyrillic_General_CI_AS_KS", new Collation("Cyrillic_General_CI_AS_KS", 1049));
            m_Map.Add("Cyrillic_General_CI_AS_KS_WS", new Collation("Cyrillic_General_CI_AS_KS_WS", 1049));
            m_Map.Add("Cyrillic_General_CS_AI", new Collation("Cyrillic_General_CS_AI", 1049));
            m_Map.Add("Cyrillic_General_CS_AI_WS", new Collation("Cyrillic_General_CS_AI_WS", 1049));
            m_Map.Add("Cyrillic_General_CS_AI_KS", new Collation("Cyrillic_General_CS_AI_KS", 1049));
            m_Map.Add("Cyrillic_General_CS_AI_KS_WS", new Collation("Cyrillic_General_CS_AI_KS_WS", 1049));
            m_Map.Add("Cyrillic_General_CS_AS", new Collation("Cyrillic_General_CS_AS", 1049));
            m_Map.Add("Cyrillic_General_CS_AS_WS", new Collation("Cyrillic_General_CS_AS_WS", 1049));
            m_Map.Add("Cyrillic_General_CS_AS_KS", new Collation("Cyrillic_General_CS_AS_KS", 1049));
            m_Map.Add("Cyrillic_General_CS_AS_KS_WS", new Collation("Cyrillic_General_CS_AS_KS_WS", 1049));
            // Czech group, stored as 1029, the same number used by SQL_Czech_CP1250_CI_AS and
            // SQL_Czech_CP1250_CS_AS. Each Add builds its own Collation from a literal value, so
            // changing the number here leaves those two SQL_ names unchanged. Both places must be
            // edited together to keep them aligned.
            m_Map.Add("Czech_BIN", new Collation("Czech_BIN", 1029));
            m_Map.Add("Czech_CI_AI", new Collation("Czech_CI_AI", 1029));
            m_Map.Add("Czech_CI_AI_WS", new Collation("Czech_CI_AI_WS", 1029));
            m_Map.Add("Czech_CI_AI_KS", new Collation("Czech_CI_AI_KS", 1029));
            m_Map.Add("Czech_CI_AI_KS_WS", new Collation("Czech_CI_AI_KS_WS", 1029));
            m_Map.Add("Czech_CI_AS", new Collation("Czech_CI_AS", 1029));
            m_Map.Add("Czech_CI_AS_WS", new Collation("Czech_CI_AS_WS", 1029));
            m_Map.Add("Czech_CI_AS_KS", new Collation("Czech_CI_AS_KS", 1029));
            m_Map.Add("Czech_CI_AS_KS_WS", new Collation("Czech_CI_AS_KS_WS", 1029));
            m_Map.Add("Czech_CS_AI", new Collation("Czech_CS_AI", 1029));
            m_Map.Add("Czech_CS_AI_WS", new Collation("Czech_CS_AI_WS", 1029));
            m_Map.Add("Czech_CS_AI_KS", new Collation("Czech_CS_AI_KS", 1029));
            m_Map.Add("Czech_CS_AI_KS_WS", new Collation("Czech_CS_AI_KS_WS", 1029));
            m_Map.Add("Czech_CS_AS", new Collation("Czech_CS_AS", 1029));
            m_Map.Add("Czech_CS_AS_WS", new Collation("Czech_CS_AS_WS", 1029));
            m_Map.Add("Czech_CS_AS_KS", new Collation("Czech_CS_AS_KS", 1029));
            m_Map.Add("Czech_CS_AS_KS_WS", new Collation("Czech_CS_AS_KS_WS", 1029));
            // Danish_Norwegian group, stored as 1030, the number also stored for
            // SQL_Danish_Pref_CP1_CI_AS and SQL_EBCDIC277_CP1_CS_AS. The table holds exactly one
            // number per name, so a single culture is returned for every name in this group.
            m_Map.Add("Danish_Norwegian_BIN", new Collation("Danish_Norwegian_BIN", 1030));
            m_Map.Add("Danish_Norwegian_CI_AI", new Collation("Danish_Norwegian_CI_AI", 1030));
            m_Map.Add("Danish_Norwegian_CI_AI_WS", new Collation("Danish_Norwegian_CI_AI_WS", 1030));
            m_Map.Add("Danish_Norwegian_CI_AI_KS", new Collation("Danish_Norwegian_CI_AI_KS", 1030));
            m_Map.Add("Danish_Norwegian_CI_AI_KS_WS", new Collation("Danish_Norwegian_CI_AI_KS_WS", 1030));
            m_Map.Add("Danish_Norwegian_CI_AS", new Collation("Danish_Norwegian_CI_AS", 1030));
            m_Map.Add("Danish_Norwegian_CI_AS_WS", new Collation("Danish_Norwegian_CI_AS_WS", 1030));
            m_Map.Add("Danish_Norwegian_CI_AS_KS", new Collation("Danish_Norwegian_CI_AS_KS", 1030));
            m_Map.Add("Danish_Norwegian_CI_AS_KS_WS", new Collation("Danish_Norwegian_CI_AS_KS_WS", 1030));
            m_Map.Add("Danish_Norwegian_CS_AI", new Collation("Danish_Norwegian_CS_AI", 1030));
            m_Map.Add("Danish_Norwegian_CS_AI_WS", new Collation("Danish_Norwegian_CS_AI_WS", 1030));
            m_Map.Add("Danish_Norwegian_CS_AI_KS", new Collation("Danish_Norwegian_CS_AI_KS", 1030));
            m_Map.Add("Danish_Norwegian_CS_AI_KS_WS", new Collation("Danish_Norwegian_CS_AI_KS_WS", 1030));
            m_Map.Add("Danish_Norwegian_CS_AS", new Collation("Danish_Norwegian_CS_AS", 1030));
            m_Map.Add("Danish_Norwegian_CS_AS_WS", new Collation("Danish_Norwegian_CS_AS_WS", 1030));
            m_Map.Add("Danish_Norwegian_CS_AS_KS", new Collation("Danish_Norwegian_CS_AS_KS", 1030));
            m_Map.Add("Danish_Norwegian_CS_AS_KS_WS", new Collation("Danish_Norwegian_CS_AS_KS_WS", 1030));
            // Estonian group, stored as 1061 and shared with the two SQL_Estonian_CP1257 entries.
            // For example, this["Estonian_CS_AS_WS"] gives 1061. this["Estonian_CS_WS"] is not
            // stored, because each non-BIN name in the group carries both a case part and an
            // accent part.
            m_Map.Add("Estonian_BIN", new Collation("Estonian_BIN", 1061));
            m_Map.Add("Estonian_CI_AI", new Collation("Estonian_CI_AI", 1061));
            m_Map.Add("Estonian_CI_AI_WS", new Collation("Estonian_CI_AI_WS", 1061));
            m_Map.Add("Estonian_CI_AI_KS", new Collation("Estonian_CI_AI_KS", 1061));
            m_Map.Add("Estonian_CI_AI_KS_WS", new Collation("Estonian_CI_AI_KS_WS", 1061));
            m_Map.Add("Estonian_CI_AS", new Collation("Estonian_CI_AS", 1061));
            m_Map.Add("Estonian_CI_AS_WS", new Collation("Estonian_CI_AS_WS", 1061));
            m_Map.Add("Estonian_CI_AS_KS", new Collation("Estonian_CI_AS_KS", 1061));
            m_Map.Add("Estonian_CI_AS_KS_WS", new Collation("Estonian_CI_AS_KS_WS", 1061));
            m_Map.Add("Estonian_CS_AI", new Collation("Estonian_CS_AI", 1061));
            m_Map.Add("Estonian_CS_AI_WS", new Collation("Estonian_CS_AI_WS", 1061));
            m_Map.Add("Estonian_CS_AI_KS", new Collation("Estonian_CS_AI_KS", 1061));
            m_Map.Add("Estonian_CS_AI_KS_WS", new Collation("Estonian_CS_AI_KS_WS", 1061));
            m_Map.Add("Estonian_CS_AS", new Collation("Estonian_CS_AS", 1061));
            m_Map.Add("Estonian_CS_AS_WS", new Collation("Estonian_CS_AS_WS", 1061));
            m_Map.Add("Estonian_CS_AS_KS", new Collation("Estonian_CS_AS_KS", 1061));
            m_Map.Add("Estonian_CS_AS_KS_WS", new Collation("Estonian_CS_AS_KS_WS", 1061));
            // Finnish_Swedish group, stored as 1035. Several SQL_-prefixed names also resolve to
            // new CultureInfo(1035): SQL_EBCDIC278, the three SQL_Scandinavian names, and both
            // SQL_Swedish*_Pref names. Changing this literal does not move them.
            m_Map.Add("Finnish_Swedish_BIN", new Collation("Finnish_Swedish_BIN", 1035));
            m_Map.Add("Finnish_Swedish_CI_AI", new Collation("Finnish_Swedish_CI_AI", 1035));
            m_Map.Add("Finnish_Swedish_CI_AI_WS", new Collation("Finnish_Swedish_CI_AI_WS", 1035));
            m_Map.Add("Finnish_Swedish_CI_AI_KS", new Collation("Finnish_Swedish_CI_AI_KS", 1035));
            m_Map.Add("Finnish_Swedish_CI_AI_KS_WS", new Collation("Finnish_Swedish_CI_AI_KS_WS", 1035));
            m_Map.Add("Finnish_Swedish_CI_AS", new Collation("Finnish_Swedish_CI_AS", 1035));
            m_Map.Add("Finnish_Swedish_CI_AS_WS", new Collation("Finnish_Swedish_CI_AS_WS", 1035));
            m_Map.Add("Finnish_Swedish_CI_AS_KS", new Collation("Finnish_Swedish_CI_AS_KS", 1035));
            m_Map.Add("Finnish_Swedish_CI_AS_KS_WS", new Collation("Finnish_Swedish_CI_AS_KS_WS", 1035));
            m_Map.Add("Finnish_Swedish_CS_AI", new Collation("Finnish_Swedish_CS_AI", 1035));
            m_Map.Add("Finnish_Swedish_CS_AI_WS", new Collation("Finnish_Swedish_CS_AI_WS", 1035));
            m_Map.Add("Finnish_Swedish_CS_AI_KS", new Collation("Finnish_Swedish_CS_AI_KS", 1035));
            m_Map.Add("Finnish_Swedish_CS_AI_KS_WS", new Collation("Finnish_Swedish_CS_AI_KS_WS", 1035));
            m_Map.Add("Finnish_Swedish_CS_AS", new Collation("Finnish_Swedish_CS_AS", 1035));
            m_Map.Add("Finnish_Swedish_CS_AS_WS", new Collation("Finnish_Swedish_CS_AS_WS", 1035));
            m_Map.Add("Finnish_Swedish_CS_AS_KS", new Collation("Finnish_Swedish_CS_AS_KS", 1035));
            m_Map.Add("Finnish_Swedish_CS_AS_KS_WS", new Collation("Finnish_Swedish_CS_AS_KS_WS", 1035));
            // French group, stored as 1036. SQL_EBCDIC297_CP1_CS_AS near the end also carries
            // 1036, so that EBCDIC name resolves to the same culture as French_CS_AS.
            m_Map.Add("French_BIN", new Collation("French_BIN", 1036));
            m_Map.Add("French_CI_AI", new Collation("French_CI_AI", 1036));
            m_Map.Add("French_CI_AI_WS", new Collation("French_CI_AI_WS", 1036));
            m_Map.Add("French_CI_AI_KS", new Collation("French_CI_AI_KS", 1036));
            m_Map.Add("French_CI_AI_KS_WS", new Collation("French_CI_AI_KS_WS", 1036));
            m_Map.Add("French_CI_AS", new Collation("French_CI_AS", 1036));
            m_Map.Add("French_CI_AS_WS", new Collation("French_CI_AS_WS", 1036));
            m_Map.Add("French_CI_AS_KS", new Collation("French_CI_AS_KS", 1036));
            m_Map.Add("French_CI_AS_KS_WS", new Collation("French_CI_AS_KS_WS", 1036));
            m_Map.Add("French_CS_AI", new Collation("French_CS_AI", 1036));
            m_Map.Add("French_CS_AI_WS", new Collation("French_CS_AI_WS", 1036));
            m_Map.Add("French_CS_AI_KS", new Collation("French_CS_AI_KS", 1036));
            m_Map.Add("French_CS_AI_KS_WS", new Collation("French_CS_AI_KS_WS", 1036));
            m_Map.Add("French_CS_AS", new Collation("French_CS_AS", 1036));
            m_Map.Add("French_CS_AS_WS", new Collation("French_CS_AS_WS", 1036));
            m_Map.Add("French_CS_AS_KS", new Collation("French_CS_AS_KS", 1036));
            m_Map.Add("French_CS_AS_KS_WS", new Collation("French_CS_AS_KS_WS", 1036));
            // Georgian_Modern_sort group, stored as 66615. The lower-case "sort" is part of the
            // key, and lookups are case-sensitive, so "Georgian_Modern_Sort_CI_AS" would miss and
            // fall back to CurrentUICulture.
            m_Map.Add("Georgian_Modern_sort_BIN", new Collation("Georgian_Modern_sort_BIN", 66615));
            m_Map.Add("Georgian_Modern_sort_CI_AI", new Collation("Georgian_Modern_sort_CI_AI", 66615));
            m_Map.Add("Georgian_Modern_sort_CI_AI_WS", new Collation("Georgian_Modern_sort_CI_AI_WS", 66615));
            m_Map.Add("Georgian_Modern_sort_CI_AI_KS", new Collation("Georgian_Modern_sort_CI_AI_KS", 66615));
            m_Map.Add("Georgian_Modern_sort_CI_AI_KS_WS", new Collation("Georgian_Modern_sort_CI_AI_KS_WS", 66615));
            m_Map.Add("Georgian_Modern_sort_CI_AS", new Collation("Georgian_Modern_sort_CI_AS", 66615));
            m_Map.Add("Georgian_Modern_sort_CI_AS_WS", new Collation("Georgian_Modern_sort_CI_AS_WS", 66615));
            m_Map.Add("Georgian_Modern_sort_CI_AS_KS", new Collation("Georgian_Modern_sort_CI_AS_KS", 66615));
            m_Map.Add("Georgian_Modern_sort_CI_AS_KS_WS", new Collation("Georgian_Modern_sort_CI_AS_KS_WS", 66615));
            m_Map.Add("Georgian_Modern_sort_CS_AI", new Collation("Georgian_Modern_sort_CS_AI", 66615));
            m_Map.Add("Georgian_Modern_sort_CS_AI_WS", new Collation("Georgian_Modern_sort_CS_AI_WS", 66615));
            m_Map.Add("Georgian_Modern_sort_CS_AI_KS", new Collation("Georgian_Modern_sort_CS_AI_KS", 66615));
            m_Map.Add("Georgian_Modern_sort_CS_AI_KS_WS", new Collation("Georgian_Modern_sort_CS_AI_KS_WS", 66615));
            m_Map.Add("Georgian_Modern_sort_CS_AS", new Collation("Georgian_Modern_sort_CS_AS", 66615));
            m_Map.Add("Georgian_Modern_sort_CS_AS_WS", new Collation("Georgian_Modern_sort_CS_AS_WS", 66615));
            m_Map.Add("Georgian_Modern_sort_CS_AS_KS", new Collation("Georgian_Modern_sort_CS_AS_KS", 66615));
            m_Map.Add("Georgian_Modern_sort_CS_AS_KS_WS", new Collation("Georgian_Modern_sort_CS_AS_KS_WS", 66615));
            // German_PhoneBook group, stored as 66567. SQL_EBCDIC273_CP1_CS_AS further down
            // carries the same 66567 and resolves to the same culture as this group. The table has
            // no other group whose name begins with German.
            m_Map.Add("German_PhoneBook_BIN", new Collation("German_PhoneBook_BIN", 66567));
            m_Map.Add("German_PhoneBook_CI_AI", new Collation("German_PhoneBook_CI_AI", 66567));
            m_Map.Add("German_PhoneBook_CI_AI_WS", new Collation("German_PhoneBook_CI_AI_WS", 66567));
            m_Map.Add("German_PhoneBook_CI_AI_KS", new Collation("German_PhoneBook_CI_AI_KS", 66567));
            m_Map.Add("German_PhoneBook_CI_AI_KS_WS", new Collation("German_PhoneBook_CI_AI_KS_WS", 66567));
            m_Map.Add("German_PhoneBook_CI_AS", new Collation("German_PhoneBook_CI_AS", 66567));
            m_Map.Add("German_PhoneBook_CI_AS_WS", new Collation("German_PhoneBook_CI_AS_WS", 66567));
            m_Map.Add("German_PhoneBook_CI_AS_KS", new Collation("German_PhoneBook_CI_AS_KS", 66567));
            m_Map.Add("German_PhoneBook_CI_AS_KS_WS", new Collation("German_PhoneBook_CI_AS_KS_WS", 66567));
            m_Map.Add("German_PhoneBook_CS_AI", new Collation("German_PhoneBook_CS_AI", 66567));
            m_Map.Add("German_PhoneBook_CS_AI_WS", new Collation("German_PhoneBook_CS_AI_WS", 66567));
            m_Map.Add("German_PhoneBook_CS_AI_KS", new Collation("German_PhoneBook_CS_AI_KS", 66567));
            m_Map.Add("German_PhoneBook_CS_AI_KS_WS", new Collation("German_PhoneBook_CS_AI_KS_WS", 66567));
            m_Map.Add("German_PhoneBook_CS_AS", new Collation("German_PhoneBook_CS_AS", 66567));
            m_Map.Add("German_PhoneBook_CS_AS_WS", new Collation("German_PhoneBook_CS_AS_WS", 66567));
            m_Map.Add("German_PhoneBook_CS_AS_KS", new Collation("German_PhoneBook_CS_AS_KS", 66567));
            m_Map.Add("German_PhoneBook_CS_AS_KS_WS", new Collation("German_PhoneBook_CS_AS_KS_WS", 66567));
            // Greek group, stored as 1032. The CP1253 SQL names carry 1033 rather than 1032, so
            // they do not resolve to the same culture as this group. These are
            // SQL_AltDiction_CP1253, SQL_MixDiction_CP1253 and the three SQL_Latin1_General_CP1253
            // names.
            m_Map.Add("Greek_BIN", new Collation("Greek_BIN", 1032));
            m_Map.Add("Greek_CI_AI", new Collation("Greek_CI_AI", 1032));
            m_Map.Add("Greek_CI_AI_WS", new Collation("Greek_CI_AI_WS", 1032));
            m_Map.Add("Greek_CI_AI_KS", new Collation("Greek_CI_AI_KS", 1032));
            m_Map.Add("Greek_CI_AI_KS_WS", new Collation("Greek_CI_AI_KS_WS", 1032));
            m_Map.Add("Greek_CI_AS", new Collation("Greek_CI_AS", 1032));
            m_Map.Add("Greek_CI_AS_WS", new Collation("Greek_CI_AS_WS", 1032));
            m_Map.Add("Greek_CI_AS_KS", new Collation("Greek_CI_AS_KS", 1032));
            m_Map.Add("Greek_CI_AS_KS_WS", new Collation("Greek_CI_AS_KS_WS", 1032));
            m_Map.Add("Greek_CS_AI", new Collation("Greek_CS_AI", 1032));
            m_Map.Add("Greek_CS_AI_WS", new Collation("Greek_CS_AI_WS", 1032));
            m_Map.Add("Greek_CS_AI_KS", new Collation("Greek_CS_AI_KS", 1032));
            m_Map.Add("Greek_CS_AI_KS_WS", new Collation("Greek_CS_AI_KS_WS", 1032));
            m_Map.Add("Greek_CS_AS", new Collation("Greek_CS_AS", 1032));
            m_Map.Add("Greek_CS_AS_WS", new Collation("Greek_CS_AS_WS", 1032));
            m_Map.Add("Greek_CS_AS_KS", new Collation("Greek_CS_AS_KS", 1032));
            m_Map.Add("Greek_CS_AS_KS_WS", new Collation("Greek_CS_AS_KS_WS", 1032));
            // Hebrew group, stored as 1037. The SQL_Latin1_General_CP1255 pair is stored as 1033,
            // so only names in this group yield new CultureInfo(1037).
            m_Map.Add("Hebrew_BIN", new Collation("Hebrew_BIN", 1037));
            m_Map.Add("Hebrew_CI_AI", new Collation("Hebrew_CI_AI", 1037));
            m_Map.Add("Hebrew_CI_AI_WS", new Collation("Hebrew_CI_AI_WS", 1037));
            m_Map.Add("Hebrew_CI_AI_KS", new Collation("Hebrew_CI_AI_KS", 1037));
            m_Map.Add("Hebrew_CI_AI_KS_WS", new Collation("Hebrew_CI_AI_KS_WS", 1037));
            m_Map.Add("Hebrew_CI_AS", new Collation("Hebrew_CI_AS", 1037));
            m_Map.Add("Hebrew_CI_AS_WS", new Collation("Hebrew_CI_AS_WS", 1037));
            m_Map.Add("Hebrew_CI_AS_KS", new Collation("Hebrew_CI_AS_KS", 1037));
            m_Map.Add("Hebrew_CI_AS_KS_WS", new Collation("Hebrew_CI_AS_KS_WS", 1037));
            m_Map.Add("Hebrew_CS_AI", new Collation("Hebrew_CS_AI", 1037));
            m_Map.Add("Hebrew_CS_AI_WS", new Collation("Hebrew_CS_AI_WS", 1037));
            m_Map.Add("Hebrew_CS_AI_KS", new Collation("Hebrew_CS_AI_KS", 1037));
            m_Map.Add("Hebrew_CS_AI_KS_WS", new Collation("Hebrew_CS_AI_KS_WS", 1037));
            m_Map.Add("Hebrew_CS_AS", new Collation("Hebrew_CS_AS", 1037));
            m_Map.Add("Hebrew_CS_AS_WS", new Collation("Hebrew_CS_AS_WS", 1037));
            m_Map.Add("Hebrew_CS_AS_KS", new Collation("Hebrew_CS_AS_KS", 1037));
            m_Map.Add("Hebrew_CS_AS_KS_WS", new Collation("Hebrew_CS_AS_KS_WS", 1037));
            // Hindi group, stored as 1081. No SQL_-prefixed name uses 1081, so these 17 names are
            // the only route to that culture through the indexer.
            m_Map.Add("Hindi_BIN", new Collation("Hindi_BIN", 1081));
            m_Map.Add("Hindi_CI_AI", new Collation("Hindi_CI_AI", 1081));
            m_Map.Add("Hindi_CI_AI_WS", new Collation("Hindi_CI_AI_WS", 1081));
            m_Map.Add("Hindi_CI_AI_KS", new Collation("Hindi_CI_AI_KS", 1081));
            m_Map.Add("Hindi_CI_AI_KS_WS", new Collation("Hindi_CI_AI_KS_WS", 1081));
            m_Map.Add("Hindi_CI_AS", new Collation("Hindi_CI_AS", 1081));
            m_Map.Add("Hindi_CI_AS_WS", new Collation("Hindi_CI_AS_WS", 1081));
            m_Map.Add("Hindi_CI_AS_KS", new Collation("Hindi_CI_AS_KS", 1081));
            m_Map.Add("Hindi_CI_AS_KS_WS", new Collation("Hindi_CI_AS_KS_WS", 1081));
            m_Map.Add("Hindi_CS_AI", new Collation("Hindi_CS_AI", 1081));
            m_Map.Add("Hindi_CS_AI_WS", new Collation("Hindi_CS_AI_WS", 1081));
            m_Map.Add("Hindi_CS_AI_KS", new Collation("Hindi_CS_AI_KS", 1081));
            m_Map.Add("Hindi_CS_AI_KS_WS", new Collation("Hindi_CS_AI_KS_WS", 1081));
            m_Map.Add("Hindi_CS_AS", new Collation("Hindi_CS_AS", 1081));
            m_Map.Add("Hindi_CS_AS_WS", new Collation("Hindi_CS_AS_WS", 1081));
            m_Map.Add("Hindi_CS_AS_KS", new Collation("Hindi_CS_AS_KS", 1081));
            m_Map.Add("Hindi_CS_AS_KS_WS", new Collation("Hindi_CS_AS_KS_WS", 1081));
            // Hungarian group, stored as 1038 and reused by the two SQL_Hungarian_CP1250 names.
            // The Hungarian_Technical group right after it shares the name prefix but not the
            // number.
            m_Map.Add("Hungarian_BIN", new Collation("Hungarian_BIN", 1038));
            m_Map.Add("Hungarian_CI_AI", new Collation("Hungarian_CI_AI", 1038));
            m_Map.Add("Hungarian_CI_AI_WS", new Collation("Hungarian_CI_AI_WS", 1038));
            m_Map.Add("Hungarian_CI_AI_KS", new Collation("Hungarian_CI_AI_KS", 1038));
            m_Map.Add("Hungarian_CI_AI_KS_WS", new Collation("Hungarian_CI_AI_KS_WS", 1038));
            m_Map.Add("Hungarian_CI_AS", new Collation("Hungarian_CI_AS", 1038));
            m_Map.Add("Hungarian_CI_AS_WS", new Collation("Hungarian_CI_AS_WS", 1038));
            m_Map.Add("Hungarian_CI_AS_KS", new Collation("Hungarian_CI_AS_KS", 1038));
            m_Map.Add("Hungarian_CI_AS_KS_WS", new Collation("Hungarian_CI_AS_KS_WS", 1038));
            m_Map.Add("Hungarian_CS_AI", new Collation("Hungarian_CS_AI", 1038));
            m_Map.Add("Hungarian_CS_AI_WS", new Collation("Hungarian_CS_AI_WS", 1038));
            m_Map.Add("Hungarian_CS_AI_KS", new Collation("Hungarian_CS_AI_KS", 1038));
            m_Map.Add("Hungarian_CS_AI_KS_WS", new Collation("Hungarian_CS_AI_KS_WS", 1038));
            m_Map.Add("Hungarian_CS_AS", new Collation("Hungarian_CS_AS", 1038));
            m_Map.Add("Hungarian_CS_AS_WS", new Collation("Hungarian_CS_AS_WS", 1038));
            m_Map.Add("Hungarian_CS_AS_KS", new Collation("Hungarian_CS_AS_KS", 1038));
            m_Map.Add("Hungarian_CS_AS_KS_WS", new Collation("Hungarian_CS_AS_KS_WS", 1038));
            // Hungarian_Technical group, stored as 66574. For example,
            // this["Hungarian_Technical_CI_AS"] gives 66574, while this["Hungarian_CI_AS"] gives
            // 1038. Keys match whole, so neither name ever picks up the other group's number.
            m_Map.Add("Hungarian_Technical_BIN", new Collation("Hungarian_Technical_BIN", 66574));
            m_Map.Add("Hungarian_Technical_CI_AI", new Collation("Hungarian_Technical_CI_AI", 66574));
            m_Map.Add("Hungarian_Technical_CI_AI_WS", new Collation("Hungarian_Technical_CI_AI_WS", 66574));
            m_Map.Add("Hungarian_Technical_CI_AI_KS", new Collation("Hungarian_Technical_CI_AI_KS", 66574));
            m_Map.Add("Hungarian_Technical_CI_AI_KS_WS", new Collation("Hungarian_Technical_CI_AI_KS_WS", 66574));
            m_Map.Add("Hungarian_Technical_CI_AS", new Collation("Hungarian_Technical_CI_AS", 66574));
            m_Map.Add("Hungarian_Technical_CI_AS_WS", new Collation("Hungarian_Technical_CI_AS_WS", 66574));
            m_Map.Add("Hungarian_Technical_CI_AS_KS", new Collation("Hungarian_Technical_CI_AS_KS", 66574));
            m_Map.Add("Hungarian_Technical_CI_AS_KS_WS", new Collation("Hungarian_Technical_CI_AS_KS_WS", 66574));
            m_Map.Add("Hungarian_Technical_CS_AI", new Collation("Hungarian_Technical_CS_AI", 66574));
            m_Map.Add("Hungarian_Technical_CS_AI_WS", new Collation("Hungarian_Technical_CS_AI_WS", 66574));
            m_Map.Add("Hungarian_Technical_CS_AI_KS", new Collation("Hungarian_Technical_CS_AI_KS", 66574));
            m_Map.Add("Hungarian_Technical_CS_AI_KS_WS", new Collation("Hungarian_Technical_CS_AI_KS_WS", 66574));
            m_Map.Add("Hungarian_Technical_CS_AS", new Collation("Hungarian_Technical_CS_AS", 66574));
            m_Map.Add("Hungarian_Technical_CS_AS_WS", new Collation("Hungarian_Technical_CS_AS_WS", 66574));
            m_Map.Add("Hungarian_Technical_CS_AS_KS", new Collation("Hungarian_Technical_CS_AS_KS", 66574));
            m_Map.Add("Hungarian_Technical_CS_AS_KS_WS", new Collation("Hungarian_Technical_CS_AS_KS_WS", 66574));
            // Icelandic group, stored as 1039. SQL_Icelandic_Pref_CP1_CI_AS is the one
            // SQL_-prefixed name with the same number.
            m_Map.Add("Icelandic_BIN", new Collation("Icelandic_BIN", 1039));
            m_Map.Add("Icelandic_CI_AI", new Collation("Icelandic_CI_AI", 1039));
            m_Map.Add("Icelandic_CI_AI_WS", new Collation("Icelandic_CI_AI_WS", 1039));
            m_Map.Add("Icelandic_CI_AI_KS", new Collation("Icelandic_CI_AI_KS", 1039));
            m_Map.Add("Icelandic_CI_AI_KS_WS", new Collation("Icelandic_CI_AI_KS_WS", 1039));
            m_Map.Add("Icelandic_CI_AS", new Collation("Icelandic_CI_AS", 1039));
            m_Map.Add("Icelandic_CI_AS_WS", new Collation("Icelandic_CI_AS_WS", 1039));
            m_Map.Add("Icelandic_CI_AS_KS", new Collation("Icelandic_CI_AS_KS", 1039));
            m_Map.Add("Icelandic_CI_AS_KS_WS", new Collation("Icelandic_CI_AS_KS_WS", 1039));
            m_Map.Add("Icelandic_CS_AI", new Collation("Icelandic_CS_AI", 1039));
            m_Map.Add("Icelandic_CS_AI_WS", new Collation("Icelandic_CS_AI_WS", 1039));
            m_Map.Add("Icelandic_CS_AI_KS", new Collation("Icelandic_CS_AI_KS", 1039));
            m_Map.Add("Icelandic_CS_AI_KS_WS", new Collation("Icelandic_CS_AI_KS_WS", 1039));
            m_Map.Add("Icelandic_CS_AS", new Collation("Icelandic_CS_AS", 1039));
            m_Map.Add("Icelandic_CS_AS_WS", new Collation("Icelandic_CS_AS_WS", 1039));
            m_Map.Add("Icelandic_CS_AS_KS", new Collation("Icelandic_CS_AS_KS", 1039));
            m_Map.Add("Icelandic_CS_AS_KS_WS", new Collation("Icelandic_CS_AS_KS_WS", 1039));
            // Japanese group, stored as 1041. The separate Japanese_Unicode group follows with its
            // own number. Choosing between "Japanese_CI_AS" and "Japanese_Unicode_CI_AS" therefore
            // changes which CultureInfo the indexer builds.
            m_Map.Add("Japanese_BIN", new Collation("Japanese_BIN", 1041));
            m_Map.Add("Japanese_CI_AI", new Collation("Japanese_CI_AI", 1041));
            m_Map.Add("Japanese_CI_AI_WS", new Collation("Japanese_CI_AI_WS", 1041));
            m_Map.Add("Japanese_CI_AI_KS", new Collation("Japanese_CI_AI_KS", 1041));
            m_Map.Add("Japanese_CI_AI_KS_WS", new Collation("Japanese_CI_AI_KS_WS", 1041));
            m_Map.Add("Japanese_CI_AS", new Collation("Japanese_CI_AS", 1041));
            m_Map.Add("Japanese_CI_AS_WS", new Collation("Japanese_CI_AS_WS", 1041));
            m_Map.Add("Japanese_CI_AS_KS", new Collation("Japanese_CI_AS_KS", 1041));
            m_Map.Add("Japanese_CI_AS_KS_WS", new Collation("Japanese_CI_AS_KS_WS", 1041));
            m_Map.Add("Japanese_CS_AI", new Collation("Japanese_CS_AI", 1041));
            m_Map.Add("Japanese_CS_AI_WS", new Collation("Japanese_CS_AI_WS", 1041));
            m_Map.Add("Japanese_CS_AI_KS", new Collation("Japanese_CS_AI_KS", 1041));
            m_Map.Add("Japanese_CS_AI_KS_WS", new Collation("Japanese_CS_AI_KS_WS", 1041));
            m_Map.Add("Japanese_CS_AS", new Collation("Japanese_CS_AS", 1041));
            m_Map.Add("Japanese_CS_AS_WS", new Collation("Japanese_CS_AS_WS", 1041));
            m_Map.Add("Japanese_CS_AS_KS", new Collation("Japanese_CS_AS_KS", 1041));
            m_Map.Add("Japanese_CS_AS_KS_WS", new Collation("Japanese_CS_AS_KS_WS", 1041));
            // Japanese_Unicode group, stored as 66577. Tracing this["Japanese_Unicode_BIN"]: the
            // table hits, and the indexer calls new CultureInfo(66577). If the runtime does not
            // support that number, the constructor throws rather than falling back, because the
            // fallback branch runs only for a missing entry.
            m_Map.Add("Japanese_Unicode_BIN", new Collation("Japanese_Unicode_BIN", 66577));
            m_Map.Add("Japanese_Unicode_CI_AI", new Collation("Japanese_Unicode_CI_AI", 66577));
            m_Map.Add("Japanese_Unicode_CI_AI_WS", new Collation("Japanese_Unicode_CI_AI_WS", 66577));
            m_Map.Add("Japanese_Unicode_CI_AI_KS", new Collation("Japanese_Unicode_CI_AI_KS", 66577));
            m_Map.Add("Japanese_Unicode_CI_AI_KS_WS", new Collation("Japanese_Unicode_CI_AI_KS_WS", 66577));
            m_Map.Add("Japanese_Unicode_CI_AS", new Collation("Japanese_Unicode_CI_AS", 66577));
            m_Map.Add("Japanese_Unicode_CI_AS_WS", new Collation("Japanese_Unicode_CI_AS_WS", 66577));
            m_Map.Add("Japanese_Unicode_CI_AS_KS", new Collation("Japanese_Unicode_CI_AS_KS", 66577));
            m_Map.Add("Japanese_Unicode_CI_AS_KS_WS", new Collation("Japanese_Unicode_CI_AS_KS_WS", 66577));
            m_Map.Add("Japanese_Unicode_CS_AI", new Collation("Japanese_Unicode_CS_AI", 66577));
            m_Map.Add("Japanese_Unicode_CS_AI_WS", new Collation("Japanese_Unicode_CS_AI_WS", 66577));
            m_Map.Add("Japanese_Unicode_CS_AI_KS", new Collation("Japanese_Unicode_CS_AI_KS", 66577));
            m_Map.Add("Japanese_Unicode_CS_AI_KS_WS", new Collation("Japanese_Unicode_CS_AI_KS_WS", 66577));
            m_Map.Add("Japanese_Unicode_CS_AS", new Collation("Japanese_Unicode_CS_AS", 66577));
            m_Map.Add("Japanese_Unicode_CS_AS_WS", new Collation("Japanese_Unicode_CS_AS_WS", 66577));
            m_Map.Add("Japanese_Unicode_CS_AS_KS", new Collation("Japanese_Unicode_CS_AS_KS", 66577));
            m_Map.Add("Japanese_Unicode_CS_AS_KS_WS", new Collation("Japanese_Unicode_CS_AS_KS_WS", 66577));
            // Korean_Wansung group, stored as 1042. As with the Japanese pair, the
            // Korean_Wansung_Unicode group after it holds a different number under a longer key.
            m_Map.Add("Korean_Wansung_BIN", new Collation("Korean_Wansung_BIN", 1042));
            m_Map.Add("Korean_Wansung_CI_AI", new Collation("Korean_Wansung_CI_AI", 1042));
            m_Map.Add("Korean_Wansung_CI_AI_WS", new Collation("Korean_Wansung_CI_AI_WS", 1042));
            m_Map.Add("Korean_Wansung_CI_AI_KS", new Collation("Korean_Wansung_CI_AI_KS", 1042));
            m_Map.Add("Korean_Wansung_CI_AI_KS_WS", new Collation("Korean_Wansung_CI_AI_KS_WS", 1042));
            m_Map.Add("Korean_Wansung_CI_AS", new Collation("Korean_Wansung_CI_AS", 1042));
            m_Map.Add("Korean_Wansung_CI_AS_WS", new Collation("Korean_Wansung_CI_AS_WS", 1042));
            m_Map.Add("Korean_Wansung_CI_AS_KS", new Collation("Korean_Wansung_CI_AS_KS", 1042));
            m_Map.Add("Korean_Wansung_CI_AS_KS_WS", new Collation("Korean_Wansung_CI_AS_KS_WS", 1042));
            m_Map.Add("Korean_Wansung_CS_AI", new Collation("Korean_Wansung_CS_AI", 1042));
            m_Map.Add("Korean_Wansung_CS_AI_WS", new Collation("Korean_Wansung_CS_AI_WS", 1042));
            m_Map.Add("Korean_Wansung_CS_AI_KS", new Collation("Korean_Wansung_CS_AI_KS", 1042));
            m_Map.Add("Korean_Wansung_CS_AI_KS_WS", new Collation("Korean_Wansung_CS_AI_KS_WS", 1042));
            m_Map.Add("Korean_Wansung_CS_AS", new Collation("Korean_Wansung_CS_AS", 1042));
            m_Map.Add("Korean_Wansung_CS_AS_WS", new Collation("Korean_Wansung_CS_AS_WS", 1042));
            m_Map.Add("Korean_Wansung_CS_AS_KS", new Collation("Korean_Wansung_CS_AS_KS", 1042));
            m_Map.Add("Korean_Wansung_CS_AS_KS_WS", new Collation("Korean_Wansung_CS_AS_KS_WS", 1042));
            // Korean_Wansung_Unicode group, stored as 66578. No SQL_-prefixed name uses 66577 or
            // 66578, so the two Unicode families are reached only through their own 17 names each.
            m_Map.Add("Korean_Wansung_Unicode_BIN", new Collation("Korean_Wansung_Unicode_BIN", 66578));
            m_Map.Add("Korean_Wansung_Unicode_CI_AI", new Collation("Korean_Wansung_Unicode_CI_AI", 66578));
            m_Map.Add("Korean_Wansung_Unicode_CI_AI_WS", new Collation("Korean_Wansung_Unicode_CI_AI_WS", 66578));
            m_Map.Add("Korean_Wansung_Unicode_CI_AI_KS", new Collation("Korean_Wansung_Unicode_CI_AI_KS", 66578));
            m_Map.Add("Korean_Wansung_Unicode_CI_AI_KS_WS", new Collation("Korean_Wansung_Unicode_CI_AI_KS_WS", 66578));
            m_Map.Add("Korean_Wansung_Unicode_CI_AS", new Collation("Korean_Wansung_Unicode_CI_AS", 66578));
            m_Map.Add("Korean_Wansung_Unicode_CI_AS_WS", new Collation("Korean_Wansung_Unicode_CI_AS_WS", 66578));
            m_Map.Add("Korean_Wansung_Unicode_CI_AS_KS", new Collation("Korean_Wansung_Unicode_CI_AS_KS", 66578));
            m_Map.Add("Korean_Wansung_Unicode_CI_AS_KS_WS", new Collation("Korean_Wansung_Unicode_CI_AS_KS_WS", 66578));
            m_Map.Add("Korean_Wansung_Unicode_CS_AI", new Collation("Korean_Wansung_Unicode_CS_AI", 66578));
            m_Map.Add("Korean_Wansung_Unicode_CS_AI_WS", new Collation("Korean_Wansung_Unicode_CS_AI_WS", 66578));
            m_Map.Add("Korean_Wansung_Unicode_CS_AI_KS", new Collation("Korean_Wansung_Unicode_CS_AI_KS", 66578));
            m_Map.Add("Korean_Wansung_Unicode_CS_AI_KS_WS", new Collation("Korean_Wansung_Unicode_CS_AI_KS_WS", 66578));
            m_Map.Add("Korean_Wansung_Unicode_CS_AS", new Collation("Korean_Wansung_Unicode_CS_AS", 66578));
            m_Map.Add("Korean_Wansung_Unicode_CS_AS_WS", new Collation("Korean_Wansung_Unicode_CS_AS_WS", 66578));
            m_Map.Add("Korean_Wansung_Unicode_CS_AS_KS", new Collation("Korean_Wansung_Unicode_CS_AS_KS", 66578));
            m_Map.Add("Korean_Wansung_Unicode_CS_AS_KS_WS", new Collation("Korean_Wansung_Unicode_CS_AS_KS_WS", 66578));
            // Latin1_General group, stored as 1033. That number is also carried by 37 of the 73
            // SQL_-prefixed entries below, including every SQL_Latin1_General name except the
            // CP1254 pair. As a result, this["Latin1_General_CI_AS"] and
            // this["SQL_Latin1_General_CP1_CI_AS"] both give new CultureInfo(1033).
            m_Map.Add("Latin1_General_BIN", new Collation("Latin1_General_BIN", 1033));
            m_Map.Add("Latin1_General_CI_AI", new Collation("Latin1_General_CI_AI", 1033));
            m_Map.Add("Latin1_General_CI_AI_WS", new Collation("Latin1_General_CI_AI_WS", 1033));
            m_Map.Add("Latin1_General_CI_AI_KS", new Collation("Latin1_General_CI_AI_KS", 1033));
            m_Map.Add("Latin1_General_CI_AI_KS_WS", new Collation("Latin1_General_CI_AI_KS_WS", 1033));
            m_Map.Add("Latin1_General_CI_AS", new Collation("Latin1_General_CI_AS", 1033));
            m_Map.Add("Latin1_General_CI_AS_WS", new Collation("Latin1_General_CI_AS_WS", 1033));
            m_Map.Add("Latin1_General_CI_AS_KS", new Collation("Latin1_General_CI_AS_KS", 1033));
            m_Map.Add("Latin1_General_CI_AS_KS_WS", new Collation("Latin1_General_CI_AS_KS_WS", 1033));
            m_Map.Add("Latin1_General_CS_AI", new Collation("Latin1_General_CS_AI", 1033));
            m_Map.Add("Latin1_General_CS_AI_WS", new Collation("Latin1_General_CS_AI_WS", 1033));
            m_Map.Add("Latin1_General_CS_AI_KS", new Collation("Latin1_General_CS_AI_KS", 1033));
            m_Map.Add("Latin1_General_CS_AI_KS_WS", new Collation("Latin1_General_CS_AI_KS_WS", 1033));
            m_Map.Add("Latin1_General_CS_AS", new Collation("Latin1_General_CS_AS", 1033));
            m_Map.Add("Latin1_General_CS_AS_WS", new Collation("Latin1_General_CS_AS_WS", 1033));
            m_Map.Add("Latin1_General_CS_AS_KS", new Collation("Latin1_General_CS_AS_KS", 1033));
            m_Map.Add("Latin1_General_CS_AS_KS_WS", new Collation("Latin1_General_CS_AS_KS_WS", 1033));
            // Latvian group, stored as 1062 and shared with SQL_Latvian_CP1257_CI_AS and _CS_AS.
            // The SQL_Latin1_General_CP1257 pair names the same code page but carries 1033.
            m_Map.Add("Latvian_BIN", new Collation("Latvian_BIN", 1062));
            m_Map.Add("Latvian_CI_AI", new Collation("Latvian_CI_AI", 1062));
            m_Map.Add("Latvian_CI_AI_WS", new Collation("Latvian_CI_AI_WS", 1062));
            m_Map.Add("Latvian_CI_AI_KS", new Collation("Latvian_CI_AI_KS", 1062));
            m_Map.Add("Latvian_CI_AI_KS_WS", new Collation("Latvian_CI_AI_KS_WS", 1062));
            m_Map.Add("Latvian_CI_AS", new Collation("Latvian_CI_AS", 1062));
            m_Map.Add("Latvian_CI_AS_WS", new Collation("Latvian_CI_AS_WS", 1062));
            m_Map.Add("Latvian_CI_AS_KS", new Collation("Latvian_CI_AS_KS", 1062));
            m_Map.Add("Latvian_CI_AS_KS_WS", new Collation("Latvian_CI_AS_KS_WS", 1062));
            m_Map.Add("Latvian_CS_AI", new Collation("Latvian_CS_AI", 1062));
            m_Map.Add("Latvian_CS_AI_WS", new Collation("Latvian_CS_AI_WS", 1062));
            m_Map.Add("Latvian_CS_AI_KS", new Collation("Latvian_CS_AI_KS", 1062));
            m_Map.Add("Latvian_CS_AI_KS_WS", new Collation("Latvian_CS_AI_KS_WS", 1062));
            m_Map.Add("Latvian_CS_AS", new Collation("Latvian_CS_AS", 1062));
            m_Map.Add("Latvian_CS_AS_WS", new Collation("Latvian_CS_AS_WS", 1062));
            m_Map.Add("Latvian_CS_AS_KS", new Collation("Latvian_CS_AS_KS", 1062));
            m_Map.Add("Latvian_CS_AS_KS_WS", new Collation("Latvian_CS_AS_KS_WS", 1062));
            // Lithuanian group, stored as 1063 and reused by the two SQL_Lithuanian_CP1257 names.
            // Lithuanian_Classic, added next, is a separate set of keys with its own number.
            m_Map.Add("Lithuanian_BIN", new Collation("Lithuanian_BIN", 1063));
            m_Map.Add("Lithuanian_CI_AI", new Collation("Lithuanian_CI_AI", 1063));
            m_Map.Add("Lithuanian_CI_AI_WS", new Collation("Lithuanian_CI_AI_WS", 1063));
            m_Map.Add("Lithuanian_CI_AI_KS", new Collation("Lithuanian_CI_AI_KS", 1063));
            m_Map.Add("Lithuanian_CI_AI_KS_WS", new Collation("Lithuanian_CI_AI_KS_WS", 1063));
            m_Map.Add("Lithuanian_CI_AS", new Collation("Lithuanian_CI_AS", 1063));
            m_Map.Add("Lithuanian_CI_AS_WS", new Collation("Lithuanian_CI_AS_WS", 1063));
            m_Map.Add("Lithuanian_CI_AS_KS", new Collation("Lithuanian_CI_AS_KS", 1063));
            m_Map.Add("Lithuanian_CI_AS_KS_WS", new Collation("Lithuanian_CI_AS_KS_WS", 1063));
            m_Map.Add("Lithuanian_CS_AI", new Collation("Lithuanian_CS_AI", 1063));
            m_Map.Add("Lithuanian_CS_AI_WS", new Collation("Lithuanian_CS_AI_WS", 1063));
            m_Map.Add("Lithuanian_CS_AI_KS", new Collation("Lithuanian_CS_AI_KS", 1063));
            m_Map.Add("Lithuanian_CS_AI_KS_WS", new Collation("Lithuanian_CS_AI_KS_WS", 1063));
            m_Map.Add("Lithuanian_CS_AS", new Collation("Lithuanian_CS_AS", 1063));
            m_Map.Add("Lithuanian_CS_AS_WS", new Collation("Lithuanian_CS_AS_WS", 1063));
            m_Map.Add("Lithuanian_CS_AS_KS", new Collation("Lithuanian_CS_AS_KS", 1063));
            m_Map.Add("Lithuanian_CS_AS_KS_WS", new Collation("Lithuanian_CS_AS_KS_WS", 1063));
            // Lithuanian_Classic group, stored as 2087, which no SQL_ entry uses. For example,
            // this["Lithuanian_Classic_CS_AS_KS"] gives 2087, while this["Lithuanian_CS_AS_KS"]
            // gives 1063.
            m_Map.Add("Lithuanian_Classic_BIN", new Collation("Lithuanian_Classic_BIN", 2087));
            m_Map.Add("Lithuanian_Classic_CI_AI", new Collation("Lithuanian_Classic_CI_AI", 2087));
            m_Map.Add("Lithuanian_Classic_CI_AI_WS", new Collation("Lithuanian_Classic_CI_AI_WS", 2087));
            m_Map.Add("Lithuanian_Classic_CI_AI_KS", new Collation("Lithuanian_Classic_CI_AI_KS", 2087));
            m_Map.Add("Lithuanian_Classic_CI_AI_KS_WS", new Collation("Lithuanian_Classic_CI_AI_KS_WS", 2087));
            m_Map.Add("Lithuanian_Classic_CI_AS", new Collation("Lithuanian_Classic_CI_AS", 2087));
            m_Map.Add("Lithuanian_Classic_CI_AS_WS", new Collation("Lithuanian_Classic_CI_AS_WS", 2087));
            m_Map.Add("Lithuanian_Classic_CI_AS_KS", new Collation("Lithuanian_Classic_CI_AS_KS", 2087));
            m_Map.Add("Lithuanian_Classic_CI_AS_KS_WS", new Collation("Lithuanian_Classic_CI_AS_KS_WS", 2087));
            m_Map.Add("Lithuanian_Classic_CS_AI", new Collation("Lithuanian_Classic_CS_AI", 2087));
            m_Map.Add("Lithuanian_Classic_CS_AI_WS", new Collation("Lithuanian_Classic_CS_AI_WS", 2087));
            m_Map.Add("Lithuanian_Classic_CS_AI_KS", new Collation("Lithuanian_Classic_CS_AI_KS", 2087));
            m_Map.Add("Lithuanian_Classic_CS_AI_KS_WS", new Collation("Lithuanian_Classic_CS_AI_KS_WS", 2087));
            m_Map.Add("Lithuanian_Classic_CS_AS", new Collation("Lithuanian_Classic_CS_AS", 2087));
            m_Map.Add("Lithuanian_Classic_CS_AS_WS", new Collation("Lithuanian_Classic_CS_AS_WS", 2087));
            m_Map.Add("Lithuanian_Classic_CS_AS_KS", new Collation("Lithuanian_Classic_CS_AS_KS", 2087));
            m_Map.Add("Lithuanian_Classic_CS_AS_KS_WS", new Collation("Lithuanian_Classic_CS_AS_KS_WS", 2087));
            // Macedonian group, stored as 1071, a number no other entry uses. The group has a
            // single BIN entry with nothing after BIN, so a name like "Macedonian_BIN_CS" is
            // absent and falls back.
            m_Map.Add("Macedonian_BIN", new Collation("Macedonian_BIN", 1071));
            m_Map.Add("Macedonian_CI_AI", new Collation("Macedonian_CI_AI", 1071));
            m_Map.Add("Macedonian_CI_AI_WS", new Collation("Macedonian_CI_AI_WS", 1071));
            m_Map.Add("Macedonian_CI_AI_KS", new Collation("Macedonian_CI_AI_KS", 1071));
            m_Map.Add("Macedonian_CI_AI_KS_WS", new Collation("Macedonian_CI_AI_KS_WS", 1071));
            m_Map.Add("Macedonian_CI_AS", new Collation("Macedonian_CI_AS", 1071));
            m_Map.Add("Macedonian_CI_AS_WS", new Collation("Macedonian_CI_AS_WS", 1071));
            m_Map.Add("Macedonian_CI_AS_KS", new Collation("Macedonian_CI_AS_KS", 1071));
            m_Map.Add("Macedonian_CI_AS_KS_WS", new Collation("Macedonian_CI_AS_KS_WS", 1071));
            m_Map.Add("Macedonian_CS_AI", new Collation("Macedonian_CS_AI", 1071));
            m_Map.Add("Macedonian_CS_AI_WS", new Collation("Macedonian_CS_AI_WS", 1071));
            m_Map.Add("Macedonian_CS_AI_KS", new Collation("Macedonian_CS_AI_KS", 1071));
            m_Map.Add("Macedonian_CS_AI_KS_WS", new Collation("Macedonian_CS_AI_KS_WS", 1071));
            m_Map.Add("Macedonian_CS_AS", new Collation("Macedonian_CS_AS", 1071));
            m_Map.Add("Macedonian_CS_AS_WS", new Collation("Macedonian_CS_AS_WS", 1071));
            m_Map.Add("Macedonian_CS_AS_KS", new Collation("Macedonian_CS_AS_KS", 1071));
            m_Map.Add("Macedonian_CS_AS_KS_WS", new Collation("Macedonian_CS_AS_KS_WS", 1071));
            // Modern_Spanish group, stored as 3082 and shared with SQL_EBCDIC284_CP1_CS_AS.
            // Traditional_Spanish further down uses 1034, so the two Spanish families resolve to
            // different cultures.
            m_Map.Add("Modern_Spanish_BIN", new Collation("Modern_Spanish_BIN", 3082));
            m_Map.Add("Modern_Spanish_CI_AI", new Collation("Modern_Spanish_CI_AI", 3082));
            m_Map.Add("Modern_Spanish_CI_AI_WS", new Collation("Modern_Spanish_CI_AI_WS", 3082));
            m_Map.Add("Modern_Spanish_CI_AI_KS", new Collation("Modern_Spanish_CI_AI_KS", 3082));
            m_Map.Add("Modern_Spanish_CI_AI_KS_WS", new Collation("Modern_Spanish_CI_AI_KS_WS", 3082));
            m_Map.Add("Modern_Spanish_CI_AS", new Collation("Modern_Spanish_CI_AS", 3082));
            m_Map.Add("Modern_Spanish_CI_AS_WS", new Collation("Modern_Spanish_CI_AS_WS", 3082));
            m_Map.Add("Modern_Spanish_CI_AS_KS", new Collation("Modern_Spanish_CI_AS_KS", 3082));
            m_Map.Add("Modern_Spanish_CI_AS_KS_WS", new Collation("Modern_Spanish_CI_AS_KS_WS", 3082));
            m_Map.Add("Modern_Spanish_CS_AI", new Collation("Modern_Spanish_CS_AI", 3082));
            m_Map.Add("Modern_Spanish_CS_AI_WS", new Collation("Modern_Spanish_CS_AI_WS", 3082));
            m_Map.Add("Modern_Spanish_CS_AI_KS", new Collation("Modern_Spanish_CS_AI_KS", 3082));
            m_Map.Add("Modern_Spanish_CS_AI_KS_WS", new Collation("Modern_Spanish_CS_AI_KS_WS", 3082));
            m_Map.Add("Modern_Spanish_CS_AS", new Collation("Modern_Spanish_CS_AS", 3082));
            m_Map.Add("Modern_Spanish_CS_AS_WS", new Collation("Modern_Spanish_CS_AS_WS", 3082));
            m_Map.Add("Modern_Spanish_CS_AS_KS", new Collation("Modern_Spanish_CS_AS_KS", 3082));
            m_Map.Add("Modern_Spanish_CS_AS_KS_WS", new Collation("Modern_Spanish_CS_AS_KS_WS", 3082));
            // Polish group, stored as 1045. The two SQL_Polish_CP1250 names sit apart in the SQL
            // block, one before the Latvian entries and one after. Insertion order has no effect
            // on a Hashtable, so their position changes nothing about lookups.
            m_Map.Add("Polish_BIN", new Collation("Polish_BIN", 1045));
            m_Map.Add("Polish_CI_AI", new Collation("Polish_CI_AI", 1045));
            m_Map.Add("Polish_CI_AI_WS", new Collation("Polish_CI_AI_WS", 1045));
            m_Map.Add("Polish_CI_AI_KS", new Collation("Polish_CI_AI_KS", 1045));
            m_Map.Add("Polish_CI_AI_KS_WS", new Collation("Polish_CI_AI_KS_WS", 1045));
            m_Map.Add("Polish_CI_AS", new Collation("Polish_CI_AS", 1045));
            m_Map.Add("Polish_CI_AS_WS", new Collation("Polish_CI_AS_WS", 1045));
            m_Map.Add("Polish_CI_AS_KS", new Collation("Polish_CI_AS_KS", 1045));
            m_Map.Add("Polish_CI_AS_KS_WS", new Collation("Polish_CI_AS_KS_WS", 1045));
            m_Map.Add("Polish_CS_AI", new Collation("Polish_CS_AI", 1045));
            m_Map.Add("Polish_CS_AI_WS", new Collation("Polish_CS_AI_WS", 1045));
            m_Map.Add("Polish_CS_AI_KS", new Collation("Polish_CS_AI_KS", 1045));
            m_Map.Add("Polish_CS_AI_KS_WS", new Collation("Polish_CS_AI_KS_WS", 1045));
            m_Map.Add("Polish_CS_AS", new Collation("Polish_CS_AS", 1045));
            m_Map.Add("Polish_CS_AS_WS", new Collation("Polish_CS_AS_WS", 1045));
            m_Map.Add("Polish_CS_AS_KS", new Collation("Polish_CS_AS_KS", 1045));
            m_Map.Add("Polish_CS_AS_KS_WS", new Collation("Polish_CS_AS_KS_WS", 1045));
            // Romanian group, stored as 1048 and shared with the SQL_Romanian_CP1250 pair. For
            // example, this["Romanian_CS_AI"] and this["SQL_Romanian_CP1250_CS_AS"] both give new
            // CultureInfo(1048).
            m_Map.Add("Romanian_BIN", new Collation("Romanian_BIN", 1048));
            m_Map.Add("Romanian_CI_AI", new Collation("Romanian_CI_AI", 1048));
            m_Map.Add("Romanian_CI_AI_WS", new Collation("Romanian_CI_AI_WS", 1048));
            m_Map.Add("Romanian_CI_AI_KS", new Collation("Romanian_CI_AI_KS", 1048));
            m_Map.Add("Romanian_CI_AI_KS_WS", new Collation("Romanian_CI_AI_KS_WS", 1048));
            m_Map.Add("Romanian_CI_AS", new Collation("Romanian_CI_AS", 1048));
            m_Map.Add("Romanian_CI_AS_WS", new Collation("Romanian_CI_AS_WS", 1048));
            m_Map.Add("Romanian_CI_AS_KS", new Collation("Romanian_CI_AS_KS", 1048));
            m_Map.Add("Romanian_CI_AS_KS_WS", new Collation("Romanian_CI_AS_KS_WS", 1048));
            m_Map.Add("Romanian_CS_AI", new Collation("Romanian_CS_AI", 1048));
            m_Map.Add("Romanian_CS_AI_WS", new Collation("Romanian_CS_AI_WS", 1048));
            m_Map.Add("Romanian_CS_AI_KS", new Collation("Romanian_CS_AI_KS", 1048));
            m_Map.Add("Romanian_CS_AI_KS_WS", new Collation("Romanian_CS_AI_KS_WS", 1048));
            m_Map.Add("Romanian_CS_AS", new Collation("Romanian_CS_AS", 1048));
            m_Map.Add("Romanian_CS_AS_WS", new Collation("Romanian_CS_AS_WS", 1048));
            m_Map.Add("Romanian_CS_AS_KS", new Collation("Romanian_CS_AS_KS", 1048));
            m_Map.Add("Romanian_CS_AS_KS_WS", new Collation("Romanian_CS_AS_KS_WS", 1048));
            // Slovak group, stored as 1051 and shared with the SQL_Slovak_CP1250 pair. For
            // example, this["Slovak_CI_AI_WS"] gives 1051.
            m_Map.Add("Slovak_BIN", new Collation("Slovak_BIN", 1051));
            m_Map.Add("Slovak_CI_AI", new Collation("Slovak_CI_AI", 1051));
            m_Map.Add("Slovak_CI_AI_WS", new Collation("Slovak_CI_AI_WS", 1051));
            m_Map.Add("Slovak_CI_AI_KS", new Collation("Slovak_CI_AI_KS", 1051));
            m_Map.Add("Slovak_CI_AI_KS_WS", new Collation("Slovak_CI_AI_KS_WS", 1051));
            m_Map.Add("Slovak_CI_AS", new Collation("Slovak_CI_AS", 1051));
            m_Map.Add("Slovak_CI_AS_WS", new Collation("Slovak_CI_AS_WS", 1051));
            m_Map.Add("Slovak_CI_AS_KS", new Collation("Slovak_CI_AS_KS", 1051));
            m_Map.Add("Slovak_CI_AS_KS_WS", new Collation("Slovak_CI_AS_KS_WS", 1051));
            m_Map.Add("Slovak_CS_AI", new Collation("Slovak_CS_AI", 1051));
            m_Map.Add("Slovak_CS_AI_WS", new Collation("Slovak_CS_AI_WS", 1051));
            m_Map.Add("Slovak_CS_AI_KS", new Collation("Slovak_CS_AI_KS", 1051));
            m_Map.Add("Slovak_CS_AI_KS_WS", new Collation("Slovak_CS_AI_KS_WS", 1051));
            m_Map.Add("Slovak_CS_AS", new Collation("Slovak_CS_AS", 1051));
            m_Map.Add("Slovak_CS_AS_WS", new Collation("Slovak_CS_AS_WS", 1051));
            m_Map.Add("Slovak_CS_AS_KS", new Collation("Slovak_CS_AS_KS", 1051));
            m_Map.Add("Slovak_CS_AS_KS_WS", new Collation("Slovak_CS_AS_KS_WS", 1051));
            // Slovenian group, stored as 1060 and shared with the SQL_Slovenian_CP1250 pair.
            // Slovak and Slovenian names differ in their prefix text, so an exact-match lookup
            // never confuses them.
            m_Map.Add("Slovenian_BIN", new Collation("Slovenian_BIN", 1060));
            m_Map.Add("Slovenian_CI_AI", new Collation("Slovenian_CI_AI", 1060));
            m_Map.Add("Slovenian_CI_AI_WS", new Collation("Slovenian_CI_AI_WS", 1060));
            m_Map.Add("Slovenian_CI_AI_KS", new Collation("Slovenian_CI_AI_KS", 1060));
            m_Map.Add("Slovenian_CI_AI_KS_WS", new Collation("Slovenian_CI_AI_KS_WS", 1060));
            m_Map.Add("Slovenian_CI_AS", new Collation("Slovenian_CI_AS", 1060));
            m_Map.Add("Slovenian_CI_AS_WS", new Collation("Slovenian_CI_AS_WS", 1060));
            m_Map.Add("Slovenian_CI_AS_KS", new Collation("Slovenian_CI_AS_KS", 1060));
            m_Map.Add("Slovenian_CI_AS_KS_WS", new Collation("Slovenian_CI_AS_KS_WS", 1060));
            m_Map.Add("Slovenian_CS_AI", new Collation("Slovenian_CS_AI", 1060));
            m_Map.Add("Slovenian_CS_AI_WS", new Collation("Slovenian_CS_AI_WS", 1060));
            m_Map.Add("Slovenian_CS_AI_KS", new Collation("Slovenian_CS_AI_KS", 1060));
            m_Map.Add("Slovenian_CS_AI_KS_WS", new Collation("Slovenian_CS_AI_KS_WS", 1060));
            m_Map.Add("Slovenian_CS_AS", new Collation("Slovenian_CS_AS", 1060));
            m_Map.Add("Slovenian_CS_AS_WS", new Collation("Slovenian_CS_AS_WS", 1060));
            m_Map.Add("Slovenian_CS_AS_KS", new Collation("Slovenian_CS_AS_KS", 1060));
            m_Map.Add("Slovenian_CS_AS_KS_WS", new Collation("Slovenian_CS_AS_KS_WS", 1060));
            // Thai group, stored as 1054. No SQL_-prefixed entry reuses that number.
            m_Map.Add("Thai_BIN", new Collation("Thai_BIN", 1054));
            m_Map.Add("Thai_CI_AI", new Collation("Thai_CI_AI", 1054));
            m_Map.Add("Thai_CI_AI_WS", new Collation("Thai_CI_AI_WS", 1054));
            m_Map.Add("Thai_CI_AI_KS", new Collation("Thai_CI_AI_KS", 1054));
            m_Map.Add("Thai_CI_AI_KS_WS", new Collation("Thai_CI_AI_KS_WS", 1054));
            m_Map.Add("Thai_CI_AS", new Collation("Thai_CI_AS", 1054));
            m_Map.Add("Thai_CI_AS_WS", new Collation("Thai_CI_AS_WS", 1054));
            m_Map.Add("Thai_CI_AS_KS", new Collation("Thai_CI_AS_KS", 1054));
            m_Map.Add("Thai_CI_AS_KS_WS", new Collation("Thai_CI_AS_KS_WS", 1054));
            m_Map.Add("Thai_CS_AI", new Collation("Thai_CS_AI", 1054));
            m_Map.Add("Thai_CS_AI_WS", new Collation("Thai_CS_AI_WS", 1054));
            m_Map.Add("Thai_CS_AI_KS", new Collation("Thai_CS_AI_KS", 1054));
            m_Map.Add("Thai_CS_AI_KS_WS", new Collation("Thai_CS_AI_KS_WS", 1054));
            m_Map.Add("Thai_CS_AS", new Collation("Thai_CS_AS", 1054));
            m_Map.Add("Thai_CS_AS_WS", new Collation("Thai_CS_AS_WS", 1054));
            m_Map.Add("Thai_CS_AS_KS", new Collation("Thai_CS_AS_KS", 1054));
            m_Map.Add("Thai_CS_AS_KS_WS", new Collation("Thai_CS_AS_KS_WS", 1054));
            // Traditional_Spanish group, stored as 1034, apart from the Modern_Spanish group's
            // 3082. No SQL_ name carries 1034, so SQL_EBCDIC284 resolves with Modern_Spanish
            // rather than with this group.
            m_Map.Add("Traditional_Spanish_BIN", new Collation("Traditional_Spanish_BIN", 1034));
            m_Map.Add("Traditional_Spanish_CI_AI", new Collation("Traditional_Spanish_CI_AI", 1034));
            m_Map.Add("Traditional_Spanish_CI_AI_WS", new Collation("Traditional_Spanish_CI_AI_WS", 1034));
            m_Map.Add("Traditional_Spanish_CI_AI_KS", new Collation("Traditional_Spanish_CI_AI_KS", 1034));
            m_Map.Add("Traditional_Spanish_CI_AI_KS_WS", new Collation("Traditional_Spanish_CI_AI_KS_WS", 1034));
            m_Map.Add("Traditional_Spanish_CI_AS", new Collation("Traditional_Spanish_CI_AS", 1034));
            m_Map.Add("Traditional_Spanish_CI_AS_WS", new Collation("Traditional_Spanish_CI_AS_WS", 1034));
            m_Map.Add("Traditional_Spanish_CI_AS_KS", new Collation("Traditional_Spanish_CI_AS_KS", 1034));
            m_Map.Add("Traditional_Spanish_CI_AS_KS_WS", new Collation("Traditional_Spanish_CI_AS_KS_WS", 1034));
            m_Map.Add("Traditional_Spanish_CS_AI", new Collation("Traditional_Spanish_CS_AI", 1034));
            m_Map.Add("Traditional_Spanish_CS_AI_WS", new Collation("Traditional_Spanish_CS_AI_WS", 1034));
            m_Map.Add("Traditional_Spanish_CS_AI_KS", new Collation("Traditional_Spanish_CS_AI_KS", 1034));
            m_Map.Add("Traditional_Spanish_CS_AI_KS_WS", new Collation("Traditional_Spanish_CS_AI_KS_WS", 1034));
            m_Map.Add("Traditional_Spanish_CS_AS", new Collation("Traditional_Spanish_CS_AS", 1034));
            m_Map.Add("Traditional_Spanish_CS_AS_WS", new Collation("Traditional_Spanish_CS_AS_WS", 1034));
            m_Map.Add("Traditional_Spanish_CS_AS_KS", new Collation("Traditional_Spanish_CS_AS_KS", 1034));
            m_Map.Add("Traditional_Spanish_CS_AS_KS_WS", new Collation("Traditional_Spanish_CS_AS_KS_WS", 1034));
            // Turkish group, stored as 1055. The SQL_Latin1_General_CP1254 pair also carries 1055,
            // and they are the only SQL_Latin1_General names not stored as 1033. Those two names
            // therefore resolve like this group.
            m_Map.Add("Turkish_BIN", new Collation("Turkish_BIN", 1055));
            m_Map.Add("Turkish_CI_AI", new Collation("Turkish_CI_AI", 1055));
            m_Map.Add("Turkish_CI_AI_WS", new Collation("Turkish_CI_AI_WS", 1055));
            m_Map.Add("Turkish_CI_AI_KS", new Collation("Turkish_CI_AI_KS", 1055));
            m_Map.Add("Turkish_CI_AI_KS_WS", new Collation("Turkish_CI_AI_KS_WS", 1055));
            m_Map.Add("Turkish_CI_AS", new Collation("Turkish_CI_AS", 1055));
            m_Map.Add("Turkish_CI_AS_WS", new Collation("Turkish_CI_AS_WS", 1055));
            m_Map.Add("Turkish_CI_AS_KS", new Collation("Turkish_CI_AS_KS", 1055));
            m_Map.Add("Turkish_CI_AS_KS_WS", new Collation("Turkish_CI_AS_KS_WS", 1055));
            m_Map.Add("Turkish_CS_AI", new Collation("Turkish_CS_AI", 1055));
            m_Map.Add("Turkish_CS_AI_WS", new Collation("Turkish_CS_AI_WS", 1055));
            m_Map.Add("Turkish_CS_AI_KS", new Collation("Turkish_CS_AI_KS", 1055));
            m_Map.Add("Turkish_CS_AI_KS_WS", new Collation("Turkish_CS_AI_KS_WS", 1055));
            m_Map.Add("Turkish_CS_AS", new Collation("Turkish_CS_AS", 1055));
            m_Map.Add("Turkish_CS_AS_WS", new Collation("Turkish_CS_AS_WS", 1055));
            m_Map.Add("Turkish_CS_AS_KS", new Collation("Turkish_CS_AS_KS", 1055));
            m_Map.Add("Turkish_CS_AS_KS_WS", new Collation("Turkish_CS_AS_KS_WS", 1055));
            // Ukrainian group, stored as 1058 and shared with the SQL_Ukrainian_CP1251 pair.
            // SQL_Latin1_General_CP1251 names the same code page but carries 1033.
            m_Map.Add("Ukrainian_BIN", new Collation("Ukrainian_BIN", 1058));
            m_Map.Add("Ukrainian_CI_AI", new Collation("Ukrainian_CI_AI", 1058));
            m_Map.Add("Ukrainian_CI_AI_WS", new Collation("Ukrainian_CI_AI_WS", 1058));
            m_Map.Add("Ukrainian_CI_AI_KS", new Collation("Ukrainian_CI_AI_KS", 1058));
            m_Map.Add("Ukrainian_CI_AI_KS_WS", new Collation("Ukrainian_CI_AI_KS_WS", 1058));
            m_Map.Add("Ukrainian_CI_AS", new Collation("Ukrainian_CI_AS", 1058));
            m_Map.Add("Ukrainian_CI_AS_WS", new Collation("Ukrainian_CI_AS_WS", 1058));
            m_Map.Add("Ukrainian_CI_AS_KS", new Collation("Ukrainian_CI_AS_KS", 1058));
            m_Map.Add("Ukrainian_CI_AS_KS_WS", new Collation("Ukrainian_CI_AS_KS_WS", 1058));
            m_Map.Add("Ukrainian_CS_AI", new Collation("Ukrainian_CS_AI", 1058));
            m_Map.Add("Ukrainian_CS_AI_WS", new Collation("Ukrainian_CS_AI_WS", 1058));
            m_Map.Add("Ukrainian_CS_AI_KS", new Collation("Ukrainian_CS_AI_KS", 1058));
            m_Map.Add("Ukrainian_CS_AI_KS_WS", new Collation("Ukrainian_CS_AI_KS_WS", 1058));
            m_Map.Add("Ukrainian_CS_AS", new Collation("Ukrainian_CS_AS", 1058));
            m_Map.Add("Ukrainian_CS_AS_WS", new Collation("Ukrainian_CS_AS_WS", 1058));
            m_Map.Add("Ukrainian_CS_AS_KS", new Collation("Ukrainian_CS_AS_KS", 1058));
            m_Map.Add("Ukrainian_CS_AS_KS_WS", new Collation("Ukrainian_CS_AS_KS_WS", 1058));
            // Vietnamese group, stored as 1066. It is the last of the 40 seventeen-name groups, so
            // 40 × 17 = 680 entries are added before the SQL_-prefixed block begins.
            m_Map.Add("Vietnamese_BIN", new Collation("Vietnamese_BIN", 1066));
            m_Map.Add("Vietnamese_CI_AI", new Collation("Vietnamese_CI_AI", 1066));
            m_Map.Add("Vietnamese_CI_AI_WS", new Collation("Vietnamese_CI_AI_WS", 1066));
            m_Map.Add("Vietnamese_CI_AI_KS", new Collation("Vietnamese_CI_AI_KS", 1066));
            m_Map.Add("Vietnamese_CI_AI_KS_WS", new Collation("Vietnamese_CI_AI_KS_WS", 1066));
            m_Map.Add("Vietnamese_CI_AS", new Collation("Vietnamese_CI_AS", 1066));
            m_Map.Add("Vietnamese_CI_AS_WS", new Collation("Vietnamese_CI_AS_WS", 1066));
            m_Map.Add("Vietnamese_CI_AS_KS", new Collation("Vietnamese_CI_AS_KS", 1066));
            m_Map.Add("Vietnamese_CI_AS_KS_WS", new Collation("Vietnamese_CI_AS_KS_WS", 1066));
            m_Map.Add("Vietnamese_CS_AI", new Collation("Vietnamese_CS_AI", 1066));
            m_Map.Add("Vietnamese_CS_AI_WS", new Collation("Vietnamese_CS_AI_WS", 1066));
            m_Map.Add("Vietnamese_CS_AI_KS", new Collation("Vietnamese_CS_AI_KS", 1066));
            m_Map.Add("Vietnamese_CS_AI_KS_WS", new Collation("Vietnamese_CS_AI_KS_WS", 1066));
            m_Map.Add("Vietnamese_CS_AS", new Collation("Vietnamese_CS_AS", 1066));
            m_Map.Add("Vietnamese_CS_AS_WS", new Collation("Vietnamese_CS_AS_WS", 1066));
            m_Map.Add("Vietnamese_CS_AS_KS", new Collation("Vietnamese_CS_AS_KS", 1066));
            m_Map.Add("Vietnamese_CS_AS_KS_WS", new Collation("Vietnamese_CS_AS_KS_WS", 1066));
            // SQL_-prefixed names use a different layout. Each is a single explicit name rather
            // than a full suffix set, usually a code page part followed by _CI_AS, _CS_AS, _CI_AI
            // or _BIN, with no _KS or _WS forms. So this["SQL_Latin1_General_CP1_CI_AS"] hits, but
            // this["SQL_Latin1_General_CP1_CI_AS_WS"] is absent and returns CurrentUICulture.
            // These 73 entries are not in alphabetical order, which does not matter to a
            // Hashtable.
            m_Map.Add("SQL_1xCompat_CP850_CI_AS", new Collation("SQL_1xCompat_CP850_CI_AS", 1033));
            m_Map.Add("SQL_AltDiction_CP1253_CS_AS", new Collation("SQL_AltDiction_CP1253_CS_AS", 1033));
            m_Map.Add("SQL_AltDiction_CP850_CI_AI", new Collation("SQL_AltDiction_CP850_CI_AI", 1033));
            m_Map.Add("SQL_AltDiction_CP850_CI_AS", new Collation("SQL_AltDiction_CP850_CI_AS", 1033));
            m_Map.Add("SQL_AltDiction_CP850_CS_AS", new Collation("SQL_AltDiction_CP850_CS_AS", 1033));
            m_Map.Add("SQL_AltDiction_Pref_CP850_CI_AS", new Collation("SQL_AltDiction_Pref_CP850_CI_AS", 1033));
            m_Map.Add("SQL_Croatian_CP1250_CI_AS", new Collation("SQL_Croatian_CP1250_CI_AS", 1050));
            m_Map.Add("SQL_Croatian_CP1250_CS_AS", new Collation("SQL_Croatian_CP1250_CS_AS", 1050));
            m_Map.Add("SQL_Czech_CP1250_CI_AS", new Collation("SQL_Czech_CP1250_CI_AS", 1029));
            m_Map.Add("SQL_Czech_CP1250_CS_AS", new Collation("SQL_Czech_CP1250_CS_AS", 1029));
            m_Map.Add("SQL_Danish_Pref_CP1_CI_AS", new Collation("SQL_Danish_Pref_CP1_CI_AS", 1030));
            // The SQL_EBCDIC entries borrow numbers from several groups above. 037, 280 and 285
            // carry 1033; 297 carries 1036; 273 carries 66567; 277 carries 1030; 278 carries 1035;
            // 284 carries 3082. Each appears only in the _CP1_CS_AS form.
            m_Map.Add("SQL_EBCDIC037_CP1_CS_AS", new Collation("SQL_EBCDIC037_CP1_CS_AS", 1033));
            m_Map.Add("SQL_EBCDIC297_CP1_CS_AS", new Collation("SQL_EBCDIC297_CP1_CS_AS", 1036));
            m_Map.Add("SQL_Estonian_CP1257_CI_AS", new Collation("SQL_Estonian_CP1257_CI_AS", 1061));
            m_Map.Add("SQL_Estonian_CP1257_CS_AS", new Collation("SQL_Estonian_CP1257_CS_AS", 1061));
            // Added among the Estonian and Hungarian names rather than beside the other EBCDIC
            // entries. Order inside the constructor does not affect lookups. However, a second Add
            // of a name already present would throw and abort the whole build.
            m_Map.Add("SQL_EBCDIC273_CP1_CS_AS", new Collation("SQL_EBCDIC273_CP1_CS_AS", 66567));
            m_Map.Add("SQL_EBCDIC277_CP1_CS_AS", new Collation("SQL_EBCDIC277_CP1_CS_AS", 1030));
            m_Map.Add("SQL_EBCDIC278_CP1_CS_AS", new Collation("SQL_EBCDIC278_CP1_CS_AS", 1035));
            m_Map.Add("SQL_EBCDIC280_CP1_CS_AS", new Collation("SQL_EBCDIC280_CP1_CS_AS", 1033));
            m_Map.Add("SQL_EBCDIC284_CP1_CS_AS", new Collation("SQL_EBCDIC284_CP1_CS_AS", 3082));
            m_Map.Add("SQL_EBCDIC285_CP1_CS_AS", new Collation("SQL_EBCDIC285_CP1_CS_AS", 1033));
            m_Map.Add("SQL_Hungarian_CP1250_CI_AS", new Collation("SQL_Hungarian_CP1250_CI_AS", 1038));
            m_Map.Add("SQL_Hungarian_CP1250_CS_AS", new Collation("SQL_Hungarian_CP1250_CS_AS", 1038));
            m_Map.Add("SQL_Icelandic_Pref_CP1_CI_AS", new Collation("SQL_Icelandic_Pref_CP1_CI_AS", 1039));
            // First of the 29 SQL_Latin1_General names. Each resolves to new CultureInfo(1033)
            // except the CP1254 pair, which carries 1055.
            m_Map.Add("SQL_Latin1_General_CP1_CI_AI", new Collation("SQL_Latin1_General_CP1_CI_AI", 1033));
            m_Map.Add("SQL_Latin1_General_CP1_CI_AS", new Collation("SQL_Latin1_General_CP1_CI_AS", 1033));
            m_Map.Add("SQL_Latin1_General_CP1_CS_AS", new Collation("SQL_Latin1_General_CP1_CS_AS", 1033));
            m_Map.Add("SQL_Latin1_General_CP1250_CI_AS", new Collation("SQL_Latin1_General_CP1250_CI_AS", 1033));
            m_Map.Add("SQL_Latin1_General_CP1250_CS_AS", new Collation("SQL_Latin1_General_CP1250_CS_AS", 1033));
            m_Map.Add("SQL_Latin1_General_CP1251_CI_AS", new Collation("SQL_Latin1_General_CP1251_CI_AS", 1033));
            m_Map.Add("SQL_Latin1_General_CP1251_CS_AS", new Collation("SQL_Latin1_General_CP1251_CS_AS", 1033));
            // Only the CS_AS form of SQL_Polish appears here; its CI_AS partner is added later,
            // after the Latvian names. Both carry 1045.
            m_Map.Add("SQL_Polish_CP1250_CS_AS", new Collation("SQL_Polish_CP1250_CS_AS", 1045));
            m_Map.Add("SQL_Romanian_CP1250_CI_AS", new Collation("SQL_Romanian_CP1250_CI_AS", 1048));
            m_Map.Add("SQL_Romanian_CP1250_CS_AS", new Collation("SQL_Romanian_CP1250_CS_AS", 1048));
            // The CP1253 trio carries 1033, as do SQL_AltDiction_CP1253_CS_AS and
            // SQL_MixDiction_CP1253_CS_AS.
            m_Map.Add("SQL_Latin1_General_CP1253_CI_AI", new Collation("SQL_Latin1_General_CP1253_CI_AI", 1033));
            m_Map.Add("SQL_Latin1_General_CP1253_CI_AS", new Collation("SQL_Latin1_General_CP1253_CI_AS", 1033));
            m_Map.Add("SQL_Latin1_General_CP1253_CS_AS", new Collation("SQL_Latin1_General_CP1253_CS_AS", 1033));
            // The CP1254 pair carries 1055, the Turkish group's number, so
            // this["SQL_Latin1_General_CP1254_CS_AS"] gives new CultureInfo(1055).
            m_Map.Add("SQL_Latin1_General_CP1254_CI_AS", new Collation("SQL_Latin1_General_CP1254_CI_AS", 1055));
            m_Map.Add("SQL_Latin1_General_CP1254_CS_AS", new Collation("SQL_Latin1_General_CP1254_CS_AS", 1055));
            m_Map.Add("SQL_Latin1_General_CP1255_CI_AS", new Collation("SQL_Latin1_General_CP1255_CI_AS", 1033));
            m_Map.Add("SQL_Latin1_General_CP1255_CS_AS", new Collation("SQL_Latin1_General_CP1255_CS_AS", 1033));
            m_Map.Add("SQL_Latin1_General_CP1256_CI_AS", new Collation("SQL_Latin1_General_CP1256_CI_AS", 1033));
            m_Map.Add("SQL_Latin1_General_CP1256_CS_AS", new Collation("SQL_Latin1_General_CP1256_CS_AS", 1033));
            m_Map.Add("SQL_Latin1_General_CP1257_CI_AS", new Collation("SQL_Latin1_General_CP1257_CI_AS", 1033));
            m_Map.Add("SQL_Latin1_General_CP1257_CS_AS", new Collation("SQL_Latin1_General_CP1257_CS_AS", 1033));
            // CP437 and CP850 are the only code pages in the SQL block with _BIN forms, and both
            // BIN entries carry 1033.
            m_Map.Add("SQL_Latin1_General_CP437_BIN", new Collation("SQL_Latin1_General_CP437_BIN", 1033));
            m_Map.Add("SQL_Latin1_General_CP437_CI_AI", new Collation("SQL_Latin1_General_CP437_CI_AI", 1033));
            m_Map.Add("SQL_Latin1_General_CP437_CI_AS", new Collation("SQL_Latin1_General_CP437_CI_AS", 1033));
            m_Map.Add("SQL_Latin1_General_CP437_CS_AS", new Collation("SQL_Latin1_General_CP437_CS_AS", 1033));
            m_Map.Add("SQL_Latin1_General_CP850_BIN", new Collation("SQL_Latin1_General_CP850_BIN", 1033));
            m_Map.Add("SQL_Latin1_General_CP850_CI_AI", new Collation("SQL_Latin1_General_CP850_CI_AI", 1033));
            m_Map.Add("SQL_Latvian_CP1257_CI_AS", new Collation("SQL_Latvian_CP1257_CI_AS", 1062));
            m_Map.Add("SQL_Latvian_CP1257_CS_AS", new Collation("SQL_Latvian_CP1257_CS_AS", 1062));
            m_Map.Add("SQL_Polish_CP1250_CI_AS", new Collation("SQL_Polish_CP1250_CI_AS", 1045));
            m_Map.Add("SQL_Latin1_General_CP850_CI_AS", new Collation("SQL_Latin1_General_CP850_CI_AS", 1033));
            m_Map.Add("SQL_Latin1_General_CP850_CS_AS", new Collation("SQL_Latin1_General_CP850_CS_AS", 1033));
            // The Pref variants carry 1033, like their non-Pref counterparts, and only the CI_AS
            // form of each is stored.
            m_Map.Add("SQL_Latin1_General_Pref_CP1_CI_AS", new Collation("SQL_Latin1_General_Pref_CP1_CI_AS", 1033));
            m_Map.Add("SQL_Latin1_General_Pref_CP437_CI_AS", new Collation("SQL_Latin1_General_Pref_CP437_CI_AS", 1033));
            m_Map.Add("SQL_Latin1_General_Pref_CP850_CI_AS", new Collation("SQL_Latin1_General_Pref_CP850_CI_AS", 1033));
            m_Map.Add("SQL_Lithuanian_CP1257_CI_AS", new Collation("SQL_Lithuanian_CP1257_CI_AS", 1063));
            m_Map.Add("SQL_Lithuanian_CP1257_CS_AS", new Collation("SQL_Lithuanian_CP1257_CS_AS", 1063));
            m_Map.Add("SQL_MixDiction_CP1253_CS_AS", new Collation("SQL_MixDiction_CP1253_CS_AS", 1033));
            // The three SQL_Scandinavian names and the two SQL_Swedish*_Pref names below carry
            // 1035, the Finnish_Swedish group's number.
            m_Map.Add("SQL_Scandinavian_CP850_CI_AS", new Collation("SQL_Scandinavian_CP850_CI_AS", 1035));
            m_Map.Add("SQL_Scandinavian_CP850_CS_AS", new Collation("SQL_Scandinavian_CP850_CS_AS", 1035));
            m_Map.Add("SQL_Scandinavian_Pref_CP850_CI_AS", new Collation("SQL_Scandinavian_Pref_CP850_CI_AS", 1035));
            m_Map.Add("SQL_Slovak_CP1250_CI_AS", new Collation("SQL_Slovak_CP1250_CI_AS", 1051));
            m_Map.Add("SQL_Slovak_CP1250_CS_AS", new Collation("SQL_Slovak_CP1250_CS_AS", 1051));
            m_Map.Add("SQL_Slovenian_CP1250_CI_AS", new Collation("SQL_Slovenian_CP1250_CI_AS", 1060));
            m_Map.Add("SQL_Slovenian_CP1250_CS_AS", new Collation("SQL_Slovenian_CP1250_CS_AS", 1060));
            m_Map.Add("SQL_SwedishPhone_Pref_CP1_CI_AS", new Collation("SQL_SwedishPhone_Pref_CP1_CI_AS", 1035));
            m_Map.Add("SQL_SwedishStd_Pref_CP1_CI_AS", new Collation("SQL_SwedishStd_Pref_CP1_CI_AS", 1035));
            // The last entries added. After this, m_Map is complete and no code shown writes to it
            // again. That is what lets concurrent indexer calls share it without a lock.
            m_Map.Add("SQL_Ukrainian_CP1251_CI_AS", new Collation("SQL_Ukrainian_CP1251_CI_AS", 1058));
            m_Map.Add("SQL_Ukrainian_CP1251_CS_AS", new Collation("SQL_Ukrainian_CP1251_CS_AS", 1058));
        }

        /// <summary>
        /// Returns the table shared by the whole process, building it on the first call. The lock
        /// makes concurrent first callers wait, so one instance is constructed and published. Later
        /// calls still take the lock but only read s_Map.
        /// </summary>
        public static CollationCultureMap GetMap(object owner)
        {
            // Both the null test and the assignment happen inside the lock, so two threads cannot
            // each see null and build separate tables.
            lock (typeof(CollationCultureMap))
            {
                // True only before the first successful construction, or again after a
                // construction that threw, because the assignment below never runs in that case.
                if (s_Map == null) 
                { 
                    // All 753 entries are built while the lock is held, so concurrent first
                    // callers block until construction finishes rather than seeing a partially
                    // filled table.
                    s_Map = new CollationCultureMap(); 
                }
                
                // Returned from inside the lock. Callers then use the indexer without locking,
                // relying on the table staying read-only from here on.
                return s_Map;
            }
        }
    }
}
