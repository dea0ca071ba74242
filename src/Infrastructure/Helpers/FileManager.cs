/*
 * File and media helpers for uploads: they save Base64 data URIs or form files into folders, split
 * data URIs, load JSON files, download URLs, and build audio or video with FFmpeg through
 * Xabe.FFmpeg. For chunked uploads, Upload(IEnumerable) writes each part into a temporary folder
 * made for that call, under a zero-padded rank. AssembleVideoAsync then concatenates that folder's
 * files into the final file and deletes the folder. ConvertToHls turns a finished media file into
 * an HLS playlist with segments, and IsAudio and IsVideo decide by extension only.
 */
using Com.Brimedor.Domains.Models;
using Microsoft.AspNetCore.Http;
using MimeKit;
using Newtonsoft.Json;
using System.Net;
using System.Text.RegularExpressions;
using Xabe.FFmpeg;

namespace Com.Brimedor.Infrastructure.Helpers
{
    public static class FileManager
    {
        /// <summary>
        /// Matches only the data-URI prefix at the start, such as "data:image/png;base64,"; the
        /// Base64 payload itself is not checked.
        /// </summary>
        static Regex regex = new Regex("^data:image\\/\\w+;base64,");
        public static bool IsValidBase64(string file)
        {
            return regex.Match(file).Success;
        }

        public static async Task Upload(string file, string uploadsFolder, string uniqueFileName)
        {
            // Strips the data-URI prefix so only Base64 remains; input without the prefix is
            // decoded whole. Invalid Base64 throws FormatException before any folder or file is
            // touched.
            byte[] imageBytes = Convert.FromBase64String(Regex.Replace(file, "^data:image\\/[a-zA-Z]+;base64,", string.Empty));
            MemoryStream memoryStream = new MemoryStream(imageBytes);
            if (!Directory.Exists(uploadsFolder))
            {
                Directory.CreateDirectory(uploadsFolder);
            }

            string filePath = Path.Combine(uploadsFolder, uniqueFileName);

            // FileMode.Create overwrites any existing file with the same name.
            using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
            {
                await memoryStream.CopyToAsync(fileStream);
            }
        }

        public static async Task Upload(IFormFile file, string uploadsFolder, string uniqueFileName)
        {
            if (!Directory.Exists(uploadsFolder))
            {
                Directory.CreateDirectory(uploadsFolder);
            }

            string filePath = Path.Combine(uploadsFolder, uniqueFileName);

            using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
            {
                await file.CopyToAsync(fileStream);
            }
        }

        public static void Delete(string path)
        {
            try
            {
                // Missing paths and IO errors are both ignored, so callers get no sign that a
                // delete failed.
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception)
            {
            }
        }

        public static string GetBase64Uri(string imgFile)
        {
            // The MIME subtype comes from the extension, so "photo.png" yields
            // "data:image/png;base64,..."; the whole file is read into memory.
            string ext = Path.GetExtension(imgFile).TrimStart('.');
            return "data:image/" + ext + ";base64," + Convert.ToBase64String(File.ReadAllBytes(imgFile));
        }

        public static FileBase64 Serialize(this string base64)
        {
            try
            {
                FileBase64 file = new FileBase64();
                if (string.IsNullOrEmpty(base64))
                    return null;

                // Base64 contains no commas, so splitting on the data-URI comma leaves the payload
                // in datas[1]. For example, "data:image/jpeg;base64,AAA" gives Base64 "AAA" and
                // Extension "jpeg".
                string[] datas = base64.Split(",").ToArray();

                if (datas.Count() < 2)
                {
                    // This is thrown only to reach the catch below, so a string with no comma also
                    // ends as null rather than an exception.
                    throw new Exception("INVALID_BASE_64");
                }

                file.Base64 = datas[1];
                file.Extension = GetFileExtension(base64);
                return file;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string GetFileExtension(string base64String)
        {
            // Takes the text between the first '/' and the first ';'. With no '/', the index fails
            // and Serialize catches the exception.
            return base64String.Split(";")[0].Split("/")[1];
        }

        public static T? ParseJson<T>(this string filePath)
        {
            try
            {
                // A missing file and invalid JSON are both logged to the console and return
                // default(T), so a null result can mean either.
                if (!File.Exists(filePath))
                {
                    throw new FileNotFoundException("JSON_NOT_FOUND: ", filePath);
                }

                string json = File.ReadAllText(filePath);
                T datas = JsonConvert.DeserializeObject<T>(json);

                return datas;
            }
            catch (Exception ex)
            {
                Console.WriteLine("JSON_PARSE_ERROR : " + ex.Message);
                return default(T);
            }
        }

        /// <summary>
        /// Convertit une url en byte et le sauvegarde dam un fichier.
        /// </summary>
        /// <param name="url"></param>
        /// <param name="outputPath"> dossier complet</param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static async Task ConvertUrlFileToByteAsync(this string url, string outputPath, string filename)
        {
            try
            {
                if(!Directory.Exists(outputPath))
                    Directory.CreateDirectory(outputPath);

                using (var webClient = new WebClient())
                {
                    // The whole download is held in memory and then written to
                    // outputPath/filename, replacing any existing file; failures propagate to the
                    // caller.
                    byte[] bytes = await webClient.DownloadDataTaskAsync(url);
                    File.WriteAllBytes(outputPath + "/" + filename, bytes);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Le type de fichier doit être valide pour toutes les images.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string GetContentType(this string filePath)
        {
            if (!File.Exists(filePath))
            {
                return null;
            }

            return MimeTypes.GetMimeType(filePath);
        }

        public static async Task Upload(IEnumerable<IFormFile> fileParts, string uploadsFolder, string uniqueFileName)
        {
            if (!Directory.Exists(uploadsFolder))
            {
                Directory.CreateDirectory(uploadsFolder);
            }

            string filePath = Path.Combine(uploadsFolder, uniqueFileName);
            // A fresh GUID folder for each call keeps concurrent chunked uploads into the same
            // uploadsFolder from mixing parts.
            string tempDir = uploadsFolder + "/" + Guid.NewGuid().ToString();
            Directory.CreateDirectory(tempDir);

            // chaque morceau est enregistré sous son rang dans l'ordre des noms du client, qui n'entrent ni dans un chemin ni dans la commande ffmpeg
            var rank = 0;
            // Parts are ordered by client file name as strings, so "part10" comes before "part2".
            // Clients must name parts so that string order is playback order, for example with
            // zero padding.
            foreach (var filePart in fileParts.OrderBy(f => f?.FileName))
            {
                if (filePart != null && filePart.Length > 0)
                {
                    // Null or empty parts are skipped without using a rank. The six-digit names
                    // ("000000", "000001", ...) sort the same way when AssembleVideoAsync lists
                    // the folder.
                    string partPath = Path.Combine(tempDir, (rank++).ToString("D6"));
                    using (var stream = new FileStream(partPath, FileMode.Create))
                    {
                        await filePart.CopyToAsync(stream);
                    }
                }
            }

            await AssembleVideoAsync(tempDir, filePath);
        }

        public static async Task AssembleVideoAsync(string tempDir, string outputPath)
        {
            try
            {
                var segments = Directory
                    .GetFiles(tempDir)
                    .OrderBy(f => f)
                    .ToArray(); // Tri pour garder l'ordre des chunks

                var conversion = FFmpeg.Conversions.New();
                conversion.SetOutput(outputPath);

                foreach (var segment in segments)
                {
                    conversion.AddParameter($"-i \"{segment}\"");
                }

                // Préparez la commande FFmpeg pour concaténer les segments
                if (IsAudio(outputPath))
                    conversion.AddParameter($"-filter_complex \"concat=n={segments.Count()}:v=0:a=1 [a]\" -map \"[a]\"");
                else
                    conversion.AddParameter($"-filter_complex \"concat=n={segments.Count()}:v=1:a=1 [v] [a]\" -map \"[v]\" -map \"[a]\"");
                // The concat filter takes its n inputs in the order they were added. Three
                // segments give concat=n=3:v=1:a=1, which needs each segment to carry one video
                // and one audio stream. An output path with an audio extension uses v=0:a=1 and
                // maps only audio.
                await conversion.Start();
            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs on success and failure alike, so the temporary parts are removed while the
                // original exception still reaches the caller.
                if (Directory.Exists(tempDir))
                {
                    Directory.Delete(tempDir, true);
                }
            }
        }

        /// <summary>
        /// transform file into m3u8 format. it needs locations of the file converted and destination folder where it will be saved temporary in order
        /// to be served as stream.
        /// </summary>
        /// <param name="inputPath"></param>
        /// <param name="outputDir"></param>
        /// <returns></returns>
        public static async Task<string> ConvertToHls(string inputPath, string outputDir, string indexName)
        {
            // The playlist lands in outputDir as indexName.m3u8, and ffmpeg writes the segment
            // files beside it.
            var outputFile = Path.Combine(outputDir, indexName + ".m3u8");
            var result = await FFmpeg.Conversions.New()
                .AddParameter("-i \"" + inputPath + "\"")
                .AddParameter("-codec: copy")
                .AddParameter("-start_number 0") 
                .AddParameter("-hls_time 10")          // Durée de chaque segment
                .AddParameter("-hls_list_size 0")      // Tous les segments dans le playlist
                .AddParameter("-f hls")                // Force le format HLS
                .SetOutput(outputFile)
                .Start();

            return outputFile;
        }

        /// <summary>
        /// Vérifie si le fichier est une vidéo en fonction de son extension.
        /// </summary>
        /// <param name="filePath">Chemin du fichier.</param>
        /// <returns>True si le fichier est une vidéo, sinon false.</returns>
        public static bool IsVideo(string filePath)
        {
            // The comparison is case-insensitive through ToLower and includes the dot, so
            // "clip.MP4" gives ".mp4". A path with no extension gives an empty string and false.
            string extension = Path.GetExtension(filePath).ToLower();
            string[] videoExtensions = { ".mp4", ".avi", ".mov", ".wmv", ".flv", ".mpeg", ".mpg", ".m4v", ".webm", ".3gp", ".3g2", ".ts", ".m2ts", ".mts", ".vob", ".rm", ".rmvb", ".divx", ".xvid", ".ogv", ".qt" };

            foreach (var videoExtension in videoExtensions)
            {
                if (extension == videoExtension)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Vérifie si le fichier est un fichier audio en fonction de son extension.
        /// </summary>
        /// <param name="filePath">Chemin du fichier.</param>
        /// <returns>True si le fichier est un fichier audio, sinon false.</returns>
        public static bool IsAudio(string filePath)
        {
            // This result decides AssembleVideoAsync's audio-only concat; "song.mp3" is audio,
            // while ".mp4" is not in this list.
            string extension = Path.GetExtension(filePath).ToLower();
            string[] audioExtensions = { ".wav", ".aiff", ".pcm", ".bwf", ".flac", ".alac", ".ape", ".wv", ".mp3", ".aac", ".ogg", ".wma", ".m4a", ".opus", ".ra", ".amr", ".dts", ".ac3", ".au", ".mid", ".midi", ".cda", ".vox", ".gsm", ".aiffc", ".rmi" };

            foreach (var audioExtension in audioExtensions)
            {
                if (extension == audioExtension)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
