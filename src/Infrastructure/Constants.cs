/*
 * Process-wide defaults: page size, sitemap file name, language, mail sender name and delay,
 * folders, and a set of email-template type names. Each template constant is set with nameof, so
 * its value is its own field name: OnVoting holds "OnVoting". Renaming one of these fields
 * therefore changes the stored string.
 */
namespace Com.Brimedor.Infrastructure
{
    public static class Constants
    {
        public static readonly int DEFAULT_PAGE_SIZE = 20;
        public static readonly string SITEMAP_FILENAME = "sitemap.xml";

        /// <summary>
        /// ResourceHelper uses this to pick the translation file, so "fr" reads
        /// ./Resources/fr.json.
        /// </summary>
        public static readonly string DEFAULT_LANGUAGE = "fr";
        /// <summary>
        /// Unlike the readonly fields above, these are plain statics and can be reassigned at
        /// runtime for the whole process.
        /// </summary>
        public static string DEFAULT_NAMESENDER = "Exemple Média";
        public static double DEFAULT_SENDING_MAIL_DELAY = 5;
        public static string DOCUMENT_FOLDER = "data/documents";
        // location of file server to found files.
        public static string STREAM_FOLDER = "/home/appuser/site/backend/media";

        // constants for email templates types.
        public static string OnProjectSubmission = nameof(OnProjectSubmission);
        public static string OnArticleUpdate = nameof(OnArticleUpdate);
        public static string OnArticleStatusChange = nameof(OnArticleStatusChange); 
        public static string OnUserContribute = nameof(OnUserContribute); 
        public static string OnUserFinance = nameof(OnUserFinance);
        public static string OnNewComment = nameof(OnNewComment);
        public static string OnNewAnnotation = nameof(OnNewAnnotation);
        public static string OnAnnotationStatusChange = nameof(OnAnnotationStatusChange);
        public static string OnUserReactOnComment = nameof(OnUserReactOnComment);
        public static string OnUserReactOnAnnotation = nameof(OnUserReactOnAnnotation);
        public static string OnArticleOwnerSignal = nameof(OnArticleOwnerSignal);
        public static string OnSignalStatusChange = nameof(OnSignalStatusChange);
        public static string OnVoting = nameof(OnVoting);
    }
}
