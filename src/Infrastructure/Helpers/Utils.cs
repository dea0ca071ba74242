using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Domains.Models.Request;
using Microsoft.AspNetCore.Http;

namespace Com.Brimedor.Infrastructure.Helpers
{
    /// <summary>
    /// Helpers for strings, passwords, tokens and uploaded files. RemovePTags,
    /// RemoveSpecialCharacters and StripHTML return an empty string for null input, while the
    /// others throw on null.
    /// </summary>
    public static class Utils
    {
        private const string allowedCharacters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        /// <summary>
        /// Utilisée à l'envoi de mail pour personnaliser le nom du destinataire.
        /// La fonction supprime les accents d'une chaine de caractère.
        /// </summary>
        /// <param name="stIn"></param>
        /// <returns></returns>
        public static string RemoveDiacritics(this string stIn)
        {
            // FormD splits an accented letter into its base letter plus combining marks, and the
            // loop below drops those marks. 'é' becomes 'e', but letters with no decomposition,
            // such as 'ø' or 'ß', stay as they are.
            string stFormD = stIn.Normalize(System.Text.NormalizationForm.FormD);
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            for (int ich = 0; ich < stFormD.Length; ich++)
            {
                System.Globalization.UnicodeCategory uc = System.Globalization.CharUnicodeInfo.GetUnicodeCategory(stFormD[ich]);
                if (uc != System.Globalization.UnicodeCategory.NonSpacingMark)
                {
                    sb.Append(stFormD[ich]);
                }
            }

            // Recomposes whatever sequences remain into their composed form.
            return (sb.ToString().Normalize(System.Text.NormalizationForm.FormC));
        }

        /// <summary>
        /// url rewriting
        /// </summary>
        /// <param name="phrase"></param>
        /// <returns></returns>
        public static string Slugify(this string phrase)
        {
            // Example: "  Élan   Vital! " gives "elan-vital". The 45-character cut happens before
            // spaces become hyphens, and the trim after it keeps the cut from leaving a trailing
            // hyphen. Existing hyphens are kept, so "a - b" gives "a---b".
            string str = phrase.RemoveDiacritics().ToLower();
            // invalid chars           
            str = System.Text.RegularExpressions.Regex.Replace(str, @"[^a-z0-9\s-]", "");
            // convert multiple spaces into one space   
            str = System.Text.RegularExpressions.Regex.Replace(str, @"\s+", " ").Trim();
            // cut and trim it   
            str = str.Substring(0, str.Length <= 45 ? str.Length : 45).Trim();
            // hyphens   
            str = System.Text.RegularExpressions.Regex.Replace(str, @"\s", "-");
            return str;
        }

        /// <summary>
        /// Hashage sha256 non salé, celui des mots de passe enregistrés avant HashPassword (VerifyPassword le lit encore)
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string Hash(this string input)
        {
            var bytes = System.Text.Encoding.UTF8.GetBytes(input);
            using (var hash = System.Security.Cryptography.SHA256.Create())
            {
                var hashedInputBytes = hash.ComputeHash(bytes);
                var hashedInputStringBuilder = new System.Text.StringBuilder();
                for (var i = 0; i < hashedInputBytes.Length; i++)
                {
                    // The legacy format is 64 lowercase hex characters, two per digest byte.
                    // VerifyPassword compares against this exact text, so the "x2" casing must not
                    // change.
                    hashedInputStringBuilder.Append(hashedInputBytes[i].ToString("x2"));
                }
                return (hashedInputStringBuilder.ToString());
            }
        }

        /// <summary>
        /// Sécurisation des mots de passe: PBKDF2 (sha256) avec un sel aléatoire, enregistré "sel.hash" en base64
        /// </summary>
        public static string HashPassword(this string input)
        {
            // 16 salt bytes give 24 base64 characters and the 32-byte key gives 44, so a stored
            // value is 24 + 1 + 44 = 69 characters. Base64 never contains '.', which keeps the
            // separator unambiguous.
            var salt = System.Security.Cryptography.RandomNumberGenerator.GetBytes(16);
            return Convert.ToBase64String(salt) + "." + Convert.ToBase64String(Pbkdf2(input, salt));
        }

        /// <summary>
        /// Vérifie un mot de passe contre son hash enregistré: PBKDF2, ou le hashage sha256 des mots de passe plus anciens
        /// </summary>
        public static bool VerifyPassword(this string input, string hashedPassword)
        {
            if (hashedPassword == null)
                return false;

            // A PBKDF2 value always splits into exactly two parts. A legacy hex digest has no '.',
            // so it gives one part and is compared as text. FixedTimeEquals returns false when the
            // lengths differ.
            var parts = hashedPassword.Split('.');
            if (parts.Length != 2)
                return System.Security.Cryptography.CryptographicOperations.FixedTimeEquals(System.Text.Encoding.ASCII.GetBytes(input.Hash()), System.Text.Encoding.ASCII.GetBytes(hashedPassword));

            // Two parts that are not valid base64 make FromBase64String throw instead of returning
            // false.
            return System.Security.Cryptography.CryptographicOperations.FixedTimeEquals(Pbkdf2(input, Convert.FromBase64String(parts[0])), Convert.FromBase64String(parts[1]));
        }

        /// <summary>
        /// The iteration count and key size are not stored with the hash, so changing either one
        /// makes every existing PBKDF2 password fail verification.
        /// </summary>
        private static byte[] Pbkdf2(string input, byte[] salt) =>
            System.Security.Cryptography.Rfc2898DeriveBytes.Pbkdf2(input, salt, 100000, System.Security.Cryptography.HashAlgorithmName.SHA256, 32);

        public static string RemovePTags(this string input)
        {
            if (input == null)
                return string.Empty;

            // '.' does not match a newline, so only paragraphs on a single line are unwrapped, and
            // tags with attributes are left untouched. The lazy group unwraps each pair
            // separately: "<p>a</p><p>b</p>" gives "ab".
            string pattern = @"<\s*p\s*>(.*?)<\s*/\s*p\s*>";
            string replacement = "$1";
            string result = System.Text.RegularExpressions.Regex.Replace(input, pattern, replacement);
            return result;
        }

        public static string RemoveSpecialCharacters(this string input)
        {
            if (input == null)
                return string.Empty;

            // \w already keeps accented letters. The two ranges also keep '×' and '÷', which lie
            // inside them.
            return System.Text.RegularExpressions.Regex.Replace(input, @"[^\w\sà-ÿÀ-ß]", "");
        }

        public static string StripHTML(this string input)
        {
            if (input == null)
                return string.Empty;

            // Each tag is removed on its own. A tag split across lines is kept, because '.' stops
            // at a newline.
            return System.Text.RegularExpressions.Regex.Replace(input, "<.*?>", String.Empty);
        }

        public static string GenerateRandomToken(int length = 32)
        {
            System.Security.Cryptography.RNGCryptoServiceProvider randomNumberGenerator = new System.Security.Cryptography.RNGCryptoServiceProvider();
            // length of token needed
            char[] chars = new char[length];
            // One random byte is used per output character. Example: byte 200 gives 200 % 62 = 14,
            // the letter 'o'. A length of 0 yields an empty string, and a negative length throws.
            byte[] rnd = new byte[length];
            randomNumberGenerator.GetBytes(rnd);
            for (int i = 0; i < length; i++)
            {
                // rnd[i] % allowedCharacters.Length: A random index within the length of the dictionary string.
                int index = rnd[i] % allowedCharacters.Length;
                chars[i] = allowedCharacters[index];
            }
            return new string(chars);
        }

        /// <summary>
        /// Vérifie que chaque fichier correspond au format (photo, vidéo, audio, document) déclaré au même rang.
        /// Le nombre de formats doit être égal au nombre de fichiers.
        /// </summary>
        /// <param name="formats"></param>
        /// <param name="formFiles"></param>
        /// <returns></returns>
        public static bool IsValidFormatsAndFiles(List<string> formats, List<FormFileRequest> formFiles)
        {
            // Formats and files are paired by position, so a count mismatch fails before any
            // parsing. Two empty lists pass.
            if (formats.Count != formFiles.Count)
            {
                return false;
            }

            for (int i = 0; i < formats.Count; i++)
            {
                string format = formats[i];
                FormFileRequest file = formFiles[i];

                // Enum.TryParse is case-sensitive and also accepts numeric text. A number that
                // names no member still parses and then fails in the default branch.
                if (!Enum.TryParse(format, out Format parsedFormat) || !IsValidFormatFile(parsedFormat, file))
                {
                    return false;
                }
            }

            return true;
        }

        public static bool IsValidFormatFile(Format format, FormFileRequest file)
        {
            switch (format)
            {
                case Format.AUDIO:
                    return IsValidFileType(file.MorceauxFiles, "audio");
                case Format.VIDEO:
                    return IsValidFileType(file.MorceauxFiles, "video");
                case Format.DOCUMENT:
                    // Documents are checked against the "application/" media type family.
                    return IsValidFileType(file.MorceauxFiles, "application");
                case Format.PHOTOS:
                    return IsValidFileType(file.MorceauxFiles, "image");
                default:
                    return false;
            }
        }

        private static bool IsValidFileType(List<IFormFile> files, string expectedFormat)
        {
            // An empty list passes. A null list, or a file with a null ContentType, throws.
            foreach (var file in files)
            {
                // The trailing '/' keeps the prefix from matching a longer type name, such as
                // "audiox/...".
                if (!file.ContentType.StartsWith(expectedFormat + "/"))
                {
                    return false;
                }
            }

            return true;
        }

        public static bool IsValidFileType(IFormFile file, string expectedFormat)
        {
            if (!file.ContentType.StartsWith(expectedFormat + "/"))
            {
                return false;
            }

            return true;
        }
    }
}
