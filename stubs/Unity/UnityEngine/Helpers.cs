// The stand-in's own helpers: PNG files (a blank image of a size, the size of a file), JSON read with
// JsonUtility's rules, and a plain measure of text.
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine.StandIn
{
    internal static class Png
    {
        internal static (int width, int height) Size(string file)
        {
            byte[] head = new byte[24];
            using (FileStream f = File.OpenRead(file)) f.ReadExactly(head, 0, Math.Min(24, (int)f.Length));
            return (BigEndian(head, 16), BigEndian(head, 20));
        }

        static int BigEndian(byte[] b, int at) => (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];

        // A white RGB image of the size, as a valid PNG file.
        internal static byte[] Blank(int width, int height)
        {
            var raw = new MemoryStream();
            byte[] row = new byte[1 + width * 3];
            for (int i = 1; i < row.Length; i++) row[i] = 255;
            for (int y = 0; y < height; y++) raw.Write(row, 0, row.Length);
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Fastest, true)) raw.WriteTo(z);

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            Put(header, 0, width);
            Put(header, 4, height);
            header[8] = 8;
            header[9] = 2;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void Put(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4];
            Put(len, 0, data.Length);
            s.Write(len);
            byte[] body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(body);
            byte[] crc = new byte[4];
            Put(crc, 0, (int)Crc(body));
            s.Write(crc);
        }

        static uint Crc(byte[] data)
        {
            uint c = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                c ^= b;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return c ^ 0xFFFFFFFF;
        }
    }

    // JsonUtility's rules: public and [SerializeField] fields, arrays and lists, unknown keys ignored.
    internal static class Json
    {
        internal static object Read(string json, Type type)
        {
            using JsonDocument doc = JsonDocument.Parse(json);
            return Value(doc.RootElement, type);
        }

        static object Value(JsonElement e, Type type)
        {
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ToString();
            if (type.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString()) : Enum.ToObject(type, e.GetInt32());
            if (type == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (type.IsPrimitive) return Convert.ChangeType(e.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                var items = e.ValueKind == JsonValueKind.Array ? e.EnumerateArray().Select(x => Value(x, et)).ToArray() : new object[0];
                Array a = Array.CreateInstance(et, items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                if (e.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement x in e.EnumerateArray()) list.Add(Value(x, type.GetGenericArguments()[0]));
                return list;
            }
            object o = Activator.CreateInstance(type, true);
            if (e.ValueKind != JsonValueKind.Object) return o;
            foreach (FieldInfo f in Cloner.SerializedFields(type))
                if (e.TryGetProperty(f.Name, out JsonElement v) && v.ValueKind != JsonValueKind.Null)
                    f.SetValue(o, Value(v, f.FieldType));
            Cloner.FillDefaults(o);
            return o;
        }
    }

    // A plain text measure: each character half the font size wide, Hangul and other wide characters a full one.
    internal static class TextMeasure
    {
        static float CharWidth(char c, float fontSize) => c >= 0x1100 ? fontSize : fontSize * 0.5f;

        internal static float Width(string text, float fontSize) =>
            text.Split('\n').Select(line => line.Sum(c => CharWidth(c, fontSize))).DefaultIfEmpty(0f).Max();

        internal static int LineCount(string text, float fontSize, float width)
        {
            int lines = 0;
            foreach (string line in text.Split('\n'))
            {
                lines++;
                float x = 0f;
                foreach (char c in line)
                {
                    float w = CharWidth(c, fontSize);
                    // Wraps at any character, not at spaces as Unity's word wrap does, and a
                    // character wider than the whole width still takes a line. For example, with
                    // width 10 and font size 16, each Hangul character (16 wide) fits on no line,
                    // so it starts a new one and three of them give three lines.
                    if (x + w > width && x > 0f)
                    {
                        lines++;
                        x = 0f;
                    }
                    x += w;
                }
            }
            return lines;
        }
    }
}
