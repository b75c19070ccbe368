// Stand-in for the lab's server: the files it serves, made on request from its data (report and
// invoice PDFs).
using System;
using System.Collections.Generic;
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
    }
}
