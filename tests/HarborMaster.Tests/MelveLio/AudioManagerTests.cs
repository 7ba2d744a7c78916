/*
 * Tests CAudioManager against the sources under AudioPrefabsContainer. Muting a category mutes its
 * playing sources and leaves other categories alone; a toggle undoes the mute, and muting all
 * covers every category. A sound started in a muted category still plays, muted. Play returns
 * false for an unknown name.
 */
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.MelveLio
{
    public class AudioManagerTests : MelveLioTest
    {
        static AudioSource Source(string _Name)
        {
            // Finds the named source as a child of the container.
            return GameObject.Find("AudioPrefabsContainer").transform.Find(_Name).GetComponent<AudioSource>();
        }

        [Fact]
        public void CategoriesAreMutedAndUnmutedWithTheirPlayingSounds()
        {
            CAudioManager audio = AddManager<CAudioManager>();
            Assert.True(audio.Play("music_theme", PlayType.Loop));
            Assert.True(audio.Play("sfx_click"));
            Assert.True(Source("music_theme").isPlaying && Source("music_theme").loop);

            audio.SetCategoryMute(AudioCategory.eMusic, true);
            Assert.True(Source("music_theme").mute);
            // Muting music leaves the effect source unmuted.
            Assert.False(Source("sfx_click").mute);

            audio.ToggleCategoryMute(AudioCategory.eMusic);
            Assert.False(Source("music_theme").mute);

            // After muting all, the ambient category reports muted even though no ambient sound
            // plays.
            audio.SetMuteAllCategories(true);
            Assert.True(audio.GetCategoryMute(AudioCategory.eAmbient));
            Assert.True(Source("sfx_click").mute);
        }

        [Fact]
        public void ASoundStartedInAMutedCategoryPlaysMutedAndAnUnknownOneIsRefused()
        {
            CAudioManager audio = AddManager<CAudioManager>();
            audio.SetCategoryMute(AudioCategory.eFx, true);

            Assert.True(audio.Play("sfx_click"));
            Assert.True(Source("sfx_click").mute);
            Assert.False(audio.Play("no_such_sound"));
        }
    }
}
