/*
 * Receives video banner playback events: completion, pause and resume, and mute and unmute.
 */
namespace Talratro
{
    public interface IBannerVideoCallback
    {
        void BannerVideoCompleted();
        void BannerVideoPaused();
        void BannerVideoResumed();
        void BannerVideoUnMuted();
        void BannerVideoMuted();
    }
}
