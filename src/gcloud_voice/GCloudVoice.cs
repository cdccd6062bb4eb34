/*
 * Hands out one shared voice engine, created on the first GetEngine call and reused afterward.
 */
namespace gcloud_voice
{
    public class GCloudVoice
    {
        private static IGCloudVoice instance;

        public static IGCloudVoice GetEngine()
        {
            if(instance == null)
            {
                instance = new GCloudVoiceEngine();

            }
            return instance;
        }
    }
}
