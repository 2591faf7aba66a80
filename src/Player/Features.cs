/*
 * Supplies accepted video file types as a file-dialog filter string and an extension list.
 */
namespace Player
{
    public class Features
    {



        public static string VideoFileFilter
        {
            get { return "Video Files|*.mkv;*.avi;*.mp4"; }
        }




        public static string[] ValidVideoFilesExtension
        {
            get { return new[] { ".mkv", ".avi", ".mp4", ".flv" }; }
        }
    }
}
