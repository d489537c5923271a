/*
 * Checks how the lab's resource layer fails: an asset-bundle loader whose path table cannot be
 * found, lookups of unknown or empty ids in the resources manager, bad volumes and ids given to
 * the audio manager, and a particle controller used before Init. Errors are read back from the log
 * through LogCapture. Each test puts shared state back when it ends: the publish setting in a
 * finally block, the extra audio source by removing it, and the particle object through
 * ChargeJobTests.Remove.
 */
using System.IO;
using Autofac;
using RalvoRo.LabFramework;
using UnityEngine;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    /// <summary>The rules and error paths of loading, configured ids, sounds and particles.</summary>
    public class ResourceRuleTests
    {
        [Fact]
        public void BundleLoaderWithoutItsPathTableThrows()
        {
            var common = DependencyInjection.Container.Resolve<IVLabCommon>();
            // PublishStandalone lives on the container's shared IVLabCommon, so the finally block
            // must reset it, or later tests would load with the same setting.
            common.PublishStandalone = "_Missing";
            try
            {
                IResourceLoad loader = new ResourceLoadFactory().CreateAssetBundleResourceLoader();
                Assert.ThrowsAny<IOException>(() => loader.Load<Material>("Material/Hologram"));
            }
            finally
            {
                common.PublishStandalone = "";
            }
        }

        [Fact]
        public void UnknownAndEmptyIdsOfTheResourcesManager()
        {
            var manager = ResourcesManager.Instance;
            // An empty id yields a default Color with every channel zero. An unknown id yields one
            // whose channels are each 255, not 1, so the two cases are told apart.
            Assert.True(new Color() == manager.ColorValue(""));
            Assert.True(new Color(255, 255, 255, 255) == manager.ColorValue("nothing"));
            Assert.Equal("", manager.ImgPath(""));
            Assert.Null(manager.UIText("nothing"));
            Assert.Null(manager.PlayAudio(""));
            // Only the named unknown ids are checked for an error line; the empty-id calls above
            // run outside the capture.
            using (var log = new LogCapture())
            {
                Assert.Null(manager.LoadParticleSystem("Spark"));
                Assert.Null(manager.PlayAudio("Bell"));
                Assert.True(log.Has(LogType.Error, "找不到 Id = Spark 的粒子系统！"));
                Assert.True(log.Has(LogType.Error, "找不到 id = Bell 的音效！"));
            }
        }

        [Fact]
        public void AudioManagerRejectsBadVolumesAndUnknownSources()
        {
            var audio = AudioManager.Instance;
            // sfxSources is counted before and after, so the test sees that, of the two
            // CreateAudioSource calls with the same id, only the first adds a source.
            int before = SoundResourcesAPI.GetInstance().sfxSources.Count;
            using (var log = new LogCapture())
            {
                audio.PlayAudioNoLoop("burnOut", 2f);
                audio.PlayAudioNoLoop("Bell", 1f);
                audio.CreateAudioSource("twice");
                audio.CreateAudioSource("twice");
                // A volume of -1 is refused, so the source keeps its volume of 1, as checked after
                // the block.
                audio.AudioSetting("twice", -1f, false);
                audio.PlayAudioSource("nobody", "burnOut");
                audio.RemoveAudioSource("nobody");
                Assert.True(log.Has(LogType.Error, "PlayAudioOnce ERROR : volume输入错误，正确范围0到1"));
                Assert.True(log.Has(LogType.Error, "找不到 id = Bell 的音效！"));
                Assert.True(log.Has(LogType.Error, "CreateAudioSource ERROR : 已经设置了相同的ID twice"));
                Assert.True(log.Has(LogType.Error, "AudioSetting ERROR : volume输入错误，正确范围0到1"));
                Assert.True(log.Has(LogType.Error, "PlayAudioSource ERROR : 找不到指定的AudioSource nobody"));
                Assert.True(log.Has(LogType.Error, "RemoveAudioSource ERROR : 找不到对应的ID = nobody"));
            }
            Assert.Equal(before + 1, SoundResourcesAPI.GetInstance().sfxSources.Count);
            Assert.Equal(1f, audio.GetItem("twice").volume);
            // Removing the source brings the count back down for later tests.
            audio.RemoveAudioSource("twice");
        }

        [Fact]
        public void ParticleControllerBeforeInitDoesNothingAndRestartsForANewSize()
        {
            var particles = new GameObject("smoke");
            ParticleSystem ps = particles.AddComponent<ParticleSystem>();
            var controller = particles.AddComponent<ParticleSystemController>();
            // Before Init neither call takes effect: the particle system keeps its default loop of
            // true and does not play.
            controller.SetLoop(false);
            controller.Play();
            Assert.True(ps.loop);
            Assert.False(controller.GetIsPlaying());

            controller.Init(particles);
            // After Init, setting the start size and lifetime leaves the system playing, as
            // checked below.
            controller.SetStartSize(2f);
            controller.SetStartLiftTime(3f);
            Assert.Equal(2f, ps.startSize);
            Assert.Equal(3f, ps.main.startLifetime.constant);
            Assert.True(controller.GetIsPlaying());
            controller.Stop();
            Assert.True(controller.GetIsStopped());
            ChargeJobTests.Remove(particles.transform);
        }
    }
}
