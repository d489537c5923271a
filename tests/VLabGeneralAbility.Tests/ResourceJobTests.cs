/*
 * Tests of asset loading, configured ids, audio playback and muting, loudness readings, particle
 * timing and the platform check. Assets load through ResourceHelper by logical path, or through a
 * loader from ResourceLoadFactory once IVLabCommon.UseLocalResource is false. Shared settings such
 * as QiDongYinXiao and SuoFangBiLi are changed through Lab.Settings and put back in finally
 * blocks, so a failing assert does not leave them changed for other tests.
 */
using System.Linq;
using Autofac;
using RalvoRo.LabFramework;
using UnityEngine;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    /// <summary>One test a job of resources, audio and settings (A8), on the repo's Assets folder.</summary>
    public class ResourceJobTests
    {
        /// <summary>
        /// Resolved from the container on each read instead of being cached.
        /// </summary>
        static IVLabCommon Common => DependencyInjection.Container.Resolve<IVLabCommon>();
        [Fact]
        public void AssetsLoadByLogicalPathFromResourcesOrFromTheBundle()
        {
            // The logical path has no prefix, yet the result is the same object Resources returns
            // under ElementResource/GenernalResource/, so the helper adds that prefix.
            var local = ResourceHelper.Load<Material>("Material/Hologram");
            Assert.Equal("Hologram", local.name);
            Assert.Same(Resources.Load<Material>("ElementResource/GenernalResource/Material/Hologram"), local);
            Shader laser = ResourceHelper.LoadShader("LitComp/Laser");
            Assert.Equal("LitComp/Laser", laser.name);
            // Sound clips need no prefix: the helper returns the very clip Resources loads at
            // Sounds/burnOut.
            var clip = Resources.Load<AudioClip>("Sounds/burnOut");
            Assert.Same(clip, ResourceHelper.Load<AudioClip>("Sounds/burnOut"));

            Common.UseLocalResource = false;
            try
            {
                // A loader made after the switch reads from the bundle: the material is a separate
                // instance with the same name, while the shader and the clip are the same objects
                // as the local ones.
                IResourceLoad bundle = new ResourceLoadFactory().CreateDefault();
                var fromBundle = bundle.Load<Material>("Material/Hologram");
                Assert.Equal("Hologram", fromBundle.name);
                Assert.NotSame(local, fromBundle);
                Assert.Same(laser, bundle.LoadShader("LitComp/Laser"));
                Assert.Same(clip, bundle.Load<AudioClip>("Sounds/burnOut"));
            }
            finally
            {
                Common.UseLocalResource = true;
            }
        }

        [Fact]
        public void ConfiguredIdsGiveColoursTextsParticlesAndSounds()
        {
            var manager = ResourcesManager.Instance;
            // Color32 channels 255, 128, 0 convert to about (1, 0.502, 0); the check uses Color's
            // own == operator.
            Assert.True((Color)new Color32(255, 128, 0, 255) == manager.ColorValue("highlight"));
            Assert.Equal("元件已损坏", manager.UIText("broken"));
            Assert.Equal("Textures/broken", manager.ImgPath("broken"));
            Assert.Equal("电流过大，元件被烧坏", manager.BrokenReason("burnOut"));

            var parent = new GameObject("holder").transform;
            parent.position = new Vector3(1, 2, 3);
            // With a parent passed by ref, the instance is parented there and placed at its
            // position (1,2,3); the second call without a parent makes a separate instance.
            ParticleSystem first = manager.LoadParticleSystem("ElectricCharge", ref parent);
            ParticleSystem second = manager.LoadParticleSystem("ElectricCharge");
            Assert.Equal("ElectricCharge(Clone)", first.name);
            Assert.NotSame(first, second);
            Assert.Same(parent, first.transform.parent);
            Lab.Near(new Vector3(1, 2, 3), first.transform.position);

            // Playing by id returns the playing source; with QiDongYinXiao off, the same call
            // returns null.
            AudioSource played = manager.PlayAudio("burnOut");
            Assert.True(played.isPlaying);
            Assert.Equal("burnOut", played.clip.name);
            Lab.Settings.SetValue("QiDongYinXiao", false);
            try
            {
                Assert.Null(manager.PlayAudio("burnOut"));
            }
            finally
            {
                Lab.Settings.SetValue("QiDongYinXiao", true);
            }
            ChargeJobTests.Remove(parent, second);
        }

        [Fact]
        public void SoundsPlayByIdOnNamedSourcesAndMuteWithTheSetting()
        {
            var sfx = SoundResourcesAPI.GetInstance();
            // The clip goes onto one of the pooled sfxSources, which the test finds by clip name.
            AudioManager.Instance.PlayAudioNoLoop("burnOut", 1f);
            Assert.Contains(sfx.sfxSources, s => s.isPlaying && s.clip.name == "burnOut");

            var ctrl = new GameObject("sound").AddComponent<SoundCtrl>();
            // The named source is created first, and after that AudioManager returns it by the
            // same name with the volume and loop given here.
            ctrl.CreateAudioSource("bg");
            ctrl.AudioSetting("bg", 0.5f, true);
            ctrl.PlayAudio("bg", "xiu_fu");
            AudioSource bg = AudioManager.Instance.GetItem("bg");
            Assert.True(bg.isPlaying && bg.loop);
            Assert.Equal(0.5f, bg.volume);
            Assert.Equal("xiu_fu", bg.clip.name);

            // The setting mutes and unmutes every pooled sfx source together.
            Lab.Settings.SetValue("QiDongYinXiao", false);
            Assert.All(sfx.sfxSources, s => Assert.True(s.mute));
            Lab.Settings.SetValue("QiDongYinXiao", true);
            Assert.All(sfx.sfxSources, s => Assert.False(s.mute));

            ctrl.StopAudio("bg");
            Assert.False(bg.isPlaying);
            // Removal unregisters the name at once, but the AudioSource only counts as destroyed
            // after a frame, as Unity's bool check on bg shows.
            ctrl.RemoveAudioSource("bg");
            Assert.Null(AudioManager.Instance.GetItem("bg"));
            Lab.Step();
            Assert.False(bg);
            ChargeJobTests.Remove(ctrl);
        }

        [Fact]
        public void LoudnessOfWhatIsPlaying()
        {
            var listener = new GameObject("listener").AddComponent<AudioListenerCtrl>();
            var clip = AudioClip.Create("tone", 4, 1, 44100, false);
            // Four samples 0.5, −0.5, 0.2 and 0 give a signed mean of (0.5 − 0.5 + 0.2 + 0)/4 =
            // 0.05, and the largest sample is 0.5.
            clip.SetData(new[] { 0.5f, -0.5f, 0.2f, 0f }, 0);
            var source = listener.gameObject.AddComponent<AudioSource>();
            source.clip = clip;
            source.Play();
            Assert.Equal(0.05f, listener.GetAverageSoundStrength(4, 0), 5);
            Assert.Equal(0.5f, listener.GetMaxSoundStrength(4, 0));
            source.Stop();
            // A stopped source reads as silent.
            Assert.Equal(0f, listener.GetAverageSoundStrength(4, 0));
            ChargeJobTests.Remove(listener);
        }

        [Fact]
        public void ParticlesFollowTheRunClockAndTheLabScale()
        {
            var particles = new GameObject("sparks");
            ParticleSystem ps = particles.AddComponent<ParticleSystem>();
            var controller = particles.AddComponent<ParticleSystemController>();
            Lab.Settings.SetValue("SuoFangBiLi", 2f);
            var clock = DependencyInjection.Container.Resolve<IRunningStateControl>();
            try
            {
                // Init applies SuoFangBiLi as a uniform scale, 2 giving (2,2,2), and the next
                // assert shows that a later change to the setting reaches the scale without
                // another Init.
                controller.Init(particles);
                Lab.Near(new Vector3(2, 2, 2), particles.transform.localScale);
                Lab.Settings.SetValue("SuoFangBiLi", 0.5f);
                Lab.Near(new Vector3(0.5f, 0.5f, 0.5f), particles.transform.localScale);

                // On virtual time, Play leaves Unity's own playback off, yet time still advances
                // at SpeedRate: 2 steps × 0.02 s × 3 = 0.12 s.
                controller.SetUseVirtualtime(true);
                controller.Play();
                Assert.False(ps.isPlaying);
                clock.SpeedRate = 3;
                Lab.Step(2, 0.02f);
                Assert.Equal(0.12f, ps.time, 4);
                controller.Stop();
                Assert.Equal(0f, ps.time);
                controller.Play();
                // With the controller destroyed, nothing advances the system, so its time stays 0
                // even after Play.
                Object.Destroy(controller);
                Lab.Step(2, 0.02f);
                Assert.Equal(0f, ps.time);
            }
            finally
            {
                // Speed and scale are put back and the object is removed even when an assert
                // fails.
                clock.SpeedRate = 1;
                Lab.Settings.SetValue("SuoFangBiLi", 1f);
                ChargeJobTests.Remove(particles.transform);
            }
        }

        [Fact]
        public void PlatformCheckReadsTheApplicationType()
        {
            Assert.False(PlatformUtl.IsPSVR());
            // Only inside Lab.OnPsvr does the check report PSVR.
            Lab.OnPsvr(() => Assert.True(PlatformUtl.IsPSVR()));
        }
    }
}
