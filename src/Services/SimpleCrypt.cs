/*
 * XORs the text's ASCII bytes with the repeating bytes of Secret and writes each result as two
 * uppercase hex digits, so the output is twice the input length.
 */
using System.Text;

namespace MiridorApp.Services;

public static class SimpleCrypt
{
    private const string Secret = "YOUR_SECRET_KEY";

    public static string Encrypt(string text)
    {
        var data = Encoding.ASCII.GetBytes(text);
        var key = Encoding.ASCII.GetBytes(Secret);
        var sb = new StringBuilder(data.Length * 2);
        for (int i = 0; i < data.Length; i++)
        {
            var e = (byte)(data[i] ^ key[i % key.Length]);
            sb.Append(e.ToString("X2"));
        }
        return sb.ToString();
    }
}
