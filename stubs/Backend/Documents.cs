// Stand-in for the lab's server: the files it serves, made on request from its data (report and
// invoice PDFs, promo banner images).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Backend
{
    public static class Documents
    {
        /// <summary>
        /// A one-page PDF 1.4 with a title and one line of Helvetica text per entry.
        /// </summary>
        public static byte[] Pdf(string title, IEnumerable<string> lines)
        {
            var content = new StringBuilder();
            content.Append($"BT /F1 16 Tf 50 790 Td ({Escape(title)}) Tj ET\n");
            int y = 760;
            foreach (string line in lines)
            {
                content.Append($"BT /F1 11 Tf 50 {y} Td ({Escape(line)}) Tj ET\n");
                y -= 16;
            }
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                $"<< /Length {content.Length} >>\nstream\n{content}endstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (int offset in offsets)
            {
                pdf.Append($"{offset:D10} 00000 n \n");
            }
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        private static string Escape(string text)
        {
            var ascii = new string((text ?? "").Select(c => c >= 32 && c < 127 ? c : '?').ToArray());
            return ascii.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        }

        /// <summary>
        /// A 24-bit BMP banner filled with one colour given as "#RRGGBB".
        /// </summary>
        public static byte[] Bmp(string color, int width = 320, int height = 120)
        {
            int rgb = int.Parse((color ?? "#808080").TrimStart('#'), NumberStyles.HexNumber);
            int row = (width * 3 + 3) & ~3;
            var bytes = new byte[54 + row * height];
            bytes[0] = (byte)'B';
            bytes[1] = (byte)'M';
            BinaryPrimitives.WriteInt32LittleEndian(bytes.AsSpan(2), bytes.Length);
            BinaryPrimitives.WriteInt32LittleEndian(bytes.AsSpan(10), 54);
            BinaryPrimitives.WriteInt32LittleEndian(bytes.AsSpan(14), 40);
            BinaryPrimitives.WriteInt32LittleEndian(bytes.AsSpan(18), width);
            BinaryPrimitives.WriteInt32LittleEndian(bytes.AsSpan(22), height);
            BinaryPrimitives.WriteInt16LittleEndian(bytes.AsSpan(26), 1);
            BinaryPrimitives.WriteInt16LittleEndian(bytes.AsSpan(28), 24);
            BinaryPrimitives.WriteInt32LittleEndian(bytes.AsSpan(34), row * height);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int at = 54 + y * row + x * 3;
                    bytes[at] = (byte)rgb;
                    bytes[at + 1] = (byte)(rgb >> 8);
                    bytes[at + 2] = (byte)(rgb >> 16);
                }
            }
            return bytes;
        }
    }
}
