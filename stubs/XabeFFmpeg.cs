// Replacement for Xabe.FFmpeg (not served here): the members that FileManager calls, running Debian's `ffmpeg`
// program (on PATH) with the parameters given, the output file last as one argument.
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Xabe.FFmpeg
{
    public static class FFmpeg
    {
        public static Conversions Conversions { get; } = new Conversions();
    }

    public class Conversions
    {
        public IConversion New() => new Conversion();
    }

    public interface IConversion
    {
        IConversion AddParameter(string parameter);
        IConversion SetOutput(string outputPath);
        Task<IConversionResult> Start();
    }

    public interface IConversionResult
    {
        string Arguments { get; }
    }

    internal class Conversion : IConversion, IConversionResult
    {
        private readonly List<string> _parameters = new List<string>();
        private string _output;

        // the output as one argument: quoted, its quotes and the backslashes before them or at its end escaped
        private string QuotedOutput => "\"" + Regex.Replace(Regex.Replace(_output, @"(\\*)""", @"$1$1\"""), @"(\\+)$", "$1$1") + "\"";

        public string Arguments => $"-y {string.Join(" ", _parameters)} {QuotedOutput}";

        public IConversion AddParameter(string parameter)
        {
            _parameters.Add(parameter);
            return this;
        }

        public IConversion SetOutput(string outputPath)
        {
            _output = outputPath;
            return this;
        }

        public async Task<IConversionResult> Start()
        {
            var startInfo = new ProcessStartInfo("ffmpeg", Arguments) { RedirectStandardError = true, RedirectStandardOutput = true };
            using var process = Process.Start(startInfo);
            var stderr = process.StandardError.ReadToEndAsync();
            await process.StandardOutput.ReadToEndAsync();
            await process.WaitForExitAsync();
            if (process.ExitCode != 0)
            {
                // A failed run throws a plain Exception here, unlike Xabe.FFmpeg, which throws its
                // ConversionException.
                throw new Exception($"ffmpeg {Arguments} failed ({process.ExitCode}): {await stderr}");
            }
            return this;
        }
    }
}
