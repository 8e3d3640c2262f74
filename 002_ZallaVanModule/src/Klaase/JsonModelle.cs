// JSON-Modelle der NFON-Antworten (Sammlung: href, offset, total, items; Objekt: href, links, data),
// wie Dokumentation und Restore2 sie lesen.
namespace ZallaVan.Klaase
{
    // Werte, die keine Texte sind (Listen wie referralAllowed, Zahlen, Wahrheitswerte), als ihr JSON-Text, eingerückt
    // wie JToken.ToString(): zeitdaten entfernt die Zeilenumbrüche und trennt die Daten einer Liste an '", '
    public class WertAlsText : Newtonsoft.Json.JsonConverter
    {
        /// <summary>
        /// Accepts only string targets; the models below attach it to their value properties
        /// through the attribute.
        /// </summary>
        public override bool CanConvert(System.Type objectType) => objectType == typeof(string);

        public override object ReadJson(Newtonsoft.Json.JsonReader reader, System.Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            Newtonsoft.Json.Linq.JToken wert = Newtonsoft.Json.Linq.JToken.Load(reader);
            // Arrays and objects become indented JSON text; other tokens are cast to string, so 5
            // gives "5", true gives "True" and JSON null gives null.
            return wert.Type == Newtonsoft.Json.Linq.JTokenType.Array || wert.Type == Newtonsoft.Json.Linq.JTokenType.Object ? wert.ToString() : (string)wert;
        }

        /// <summary>
        /// Writing emits a JSON string, so an array read in as text is written back quoted, not as
        /// an array.
        /// </summary>
        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer) => writer.WriteValue((string)value);
    }

    /// <summary>
    /// The outer class only groups the nested models and holds no data itself.
    /// </summary>
    public class Klasse1Datum
    {
        /// <summary>
        /// One root covers both response forms: a collection fills offset, total and items, a
        /// single object fills links and data, and unused members stay null or 0.
        /// </summary>
        public class Rootobject
        {
            public string href { get; set; }
            /// <summary>
            /// Absent in a single-object response, offset and total stay 0.
            /// </summary>
            public int offset { get; set; }
            public int total { get; set; }
            /// <summary>
            /// Each item is one object in the same href, links and data form.
            /// </summary>
            public Item[] items { get; set; }
            public Link[] links { get; set; }
            /// <summary>
            /// Name/value pairs are kept as an array, not a dictionary, so their order and
            /// duplicate names survive.
            /// </summary>
            public Datum[] data { get; set; }
        }

        public class Item
        {
            public string href { get; set; }
            public Link[] links { get; set; }
            /// <summary>
            /// Same name/value form as the root's data.
            /// </summary>
            public Datum[] data { get; set; }
        }

        public class Link
        {
            /// <summary>
            /// rel names the relation; href is its target exactly as sent.
            /// </summary>
            public string rel { get; set; }
            public string href { get; set; }
        }

        public class Datum
        {
            public string name { get; set; }
            /// <summary>
            /// The converter lets value take non-text JSON without a deserialization error.
            /// </summary>
            [Newtonsoft.Json.JsonConverter(typeof(ZallaVan.Klaase.WertAlsText))] public string value { get; set; }
        }
    }

    // Gleiche Antwortform wie Klasse1Datum; die Dokumentation nennt sie unter beiden Namen
    public class Klasse2 : Klasse1Datum
    {
    }
}

namespace ZallaVan.Klaase.klasse4
{
    /// <summary>
    /// Same shape as Klasse1Datum.Rootobject but a separate type, so instances do not convert
    /// between the namespaces.
    /// </summary>
    public class Rootobject
    {
        public string href { get; set; }
        public int offset { get; set; }
        public int total { get; set; }
        public Item[] items { get; set; }
        public Link[] links { get; set; }
        public Datum[] data { get; set; }
    }

    public class Item
    {
        public string href { get; set; }
        public Link[] links { get; set; }
        public Datum[] data { get; set; }
    }

    public class Link
    {
        public string rel { get; set; }
        public string href { get; set; }
    }

    public class Datum
    {
        public string name { get; set; }
        /// <summary>
        /// Same converter as in Klasse1Datum.Datum.
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(ZallaVan.Klaase.WertAlsText))] public string value { get; set; }
    }
}

namespace ZallaVan.Klaase.klasse7
{
    /// <summary>
    /// Spelled RootObject here, unlike the Rootobject of the other namespaces.
    /// </summary>
    public class RootObject
    {
        public string href { get; set; }
        public int offset { get; set; }
        public int total { get; set; }
        /// <summary>
        /// Unlike the other roots, items is a List, so callers can add or remove entries after
        /// deserializing.
        /// </summary>
        public System.Collections.Generic.List<Item> items { get; set; }
        public Link[] links { get; set; }
        public Datum[] data { get; set; }
    }

    public class Item
    {
        public string href { get; set; }
        public Link[] links { get; set; }
        public Datum[] data { get; set; }
    }

    public class Link
    {
        public string rel { get; set; }
        public string href { get; set; }
    }

    public class Datum
    {
        public string name { get; set; }
        /// <summary>
        /// Same converter as in Klasse1Datum.Datum.
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(ZallaVan.Klaase.WertAlsText))] public string value { get; set; }
    }
}

namespace ZallaVan.Klaase.zeitsteuerung
{
    /// <summary>
    /// Same shape again, declared separately for this namespace.
    /// </summary>
    public class Rootobject
    {
        public string href { get; set; }
        public int offset { get; set; }
        public int total { get; set; }
        public Item[] items { get; set; }
        public Link[] links { get; set; }
        public Datum[] data { get; set; }
    }

    public class Item
    {
        public string href { get; set; }
        public Link[] links { get; set; }
        public Datum[] data { get; set; }
    }

    public class Link
    {
        public string rel { get; set; }
        public string href { get; set; }
    }

    public class Datum
    {
        public string name { get; set; }
        /// <summary>
        /// Same converter as in Klasse1Datum.Datum.
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(ZallaVan.Klaase.WertAlsText))] public string value { get; set; }
    }
}

namespace ZallaVan.Klaase.zeit
{
    /// <summary>
    /// Same shape again, declared separately for this namespace.
    /// </summary>
    public class Rootobject
    {
        public string href { get; set; }
        public int offset { get; set; }
        public int total { get; set; }
        public Item[] items { get; set; }
        public Link[] links { get; set; }
        public Datum[] data { get; set; }
    }

    public class Item
    {
        public string href { get; set; }
        public Link[] links { get; set; }
        public Datum[] data { get; set; }
    }

    public class Link
    {
        public string rel { get; set; }
        public string href { get; set; }
    }

    public class Datum
    {
        public string name { get; set; }
        /// <summary>
        /// Same converter as in Klasse1Datum.Datum.
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(ZallaVan.Klaase.WertAlsText))] public string value { get; set; }
    }
}
