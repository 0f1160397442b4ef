/*
 * Plays FMOD Studio events from audio data and keeps a single music instance that location changes
 * swap, pause, retune and fade. Play(FmodAudioData) is the core path: it skips empty data and,
 * unless test sounds are enabled, four test paths, then creates the instance under an "event:/"
 * prefix, applies parameters and 3D placement, starts it and may release it. The music methods all
 * act on the music field, so PlayMusic must run first to give ChangeMusicState, PauseMusic or
 * FadeInMusic an instance to affect. SetupMusicForLocation chains these calls for each location
 * and stage.
 */
#region

using System;
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using Models;
using UniRx;
using UnityEngine;
using STOP_MODE = FMOD.Studio.STOP_MODE;

#endregion

namespace Managers {
    public class AudioManagerFmod : IDisposable {
        /// <summary>
        /// When false, Play returns a default handle for the four Test/ paths listed in Play
        /// instead of creating them.
        /// </summary>
        public bool IsTestSoundsEnabled;

        /// <summary>
        /// The current music event; it holds a default handle until PlayMusic first runs.
        /// </summary>
        private EventInstance music;

        private EventInstance CreateAudio(string path) {
            return RuntimeManager.CreateInstance("event:/" + path);
        }

        public void Play(EventInstance soundInstance) {
            soundInstance.start();
        }

        public void PlayRandom(FmodAudioData[] audioDatas) {
            Play(audioDatas.GetRandomElement());
        }

        /// <summary>
        /// Creates, configures and starts an FMOD event instance for the given audio data
        /// </summary>
        public EventInstance Play(FmodAudioData fmodAudioData) {
            // A null item or an empty path yields a default handle that was never created or
            // started.
            if (fmodAudioData == null || fmodAudioData.Path.Length == 0) {
                return default;
            }

            if (!IsTestSoundsEnabled) {
                if (fmodAudioData.Path == "Test/test_loop_2d" ||
                    fmodAudioData.Path == "Test/test_loop_3d" ||
                    fmodAudioData.Path == "Test/test_oneshot_2d" ||
                    fmodAudioData.Path == "Test/test_oneshot_3d") {
                    return default;
                }
            }

            EventInstance audio = CreateAudio(fmodAudioData.Path);

            ApplyParameters(audio, fmodAudioData.Parameters);

            // 3D attributes are set before start so the event begins at the transform's position;
            // attaching also makes RuntimeManager keep it following the transform.
            if (fmodAudioData.Transform != null) {
                audio.set3DAttributes(fmodAudioData.Transform.To3DAttributes());

                if (fmodAudioData.IsNeedToAttach) {
                    RuntimeManager.AttachInstanceToGameObject(audio, fmodAudioData.Transform);
                }
            }

            audio.start();

            // Releasing right after start lets FMOD free the instance once it stops, so the
            // returned handle is only useful until then.
            if (fmodAudioData.IsNeedToAutoRelease) {
                audio.release();
            }

            return audio;
        }

        /// <summary>
        /// Picks music from the location kind and game stage. First stages play the area track
        /// plainly, later stages switch its Condition to Main_loop and fade in over fadeTime
        /// seconds, and elite and boss locations start their track and pause it at once, leaving it
        /// silent until PauseMusic(false) is called. Unknown kinds fall back to Music/Forest.
        /// </summary>
        public void SetupMusicForLocation(string generationType, Architecture.GameStage gameStage, float fadeTime) {
            switch (generationType) {
                case "StartGame":
                    PlayMusic(new FmodAudioData("Music/MainMenu"));
                    break;
                case "BeachLocation":
                    // This path is one of the Test/ paths filtered in Play, so it only plays when
                    // IsTestSoundsEnabled is true.
                    PlayMusic(new FmodAudioData("Test/test_loop_3d"));
                    break;
                case "ForestGeneration":
                    switch (gameStage) {
                        case Architecture.GameStage.Forest1:
                            PlayMusic(new FmodAudioData("Music/Forest"));
                            break;
                        case Architecture.GameStage.Forest2:
                            PlayMusic(new FmodAudioData("Music/Forest"));
                            ChangeMusicState("Main_loop");
                            FadeInMusic(fadeTime);
                            break;
                        default:
                            PlayMusic(new FmodAudioData("Music/Forest"));
                            break;
                    }

                    break;
                case "ForestEliteLocation":
                    PlayMusic(new FmodAudioData("Music/ForestElite"));
                    PauseMusic(true);
                    break;
                case "ForestBossLocation":
                    PlayMusic(new FmodAudioData("Music/Forest"));
                    // Boss locations reuse the area track with Condition set to Battle_loop
                    // instead of a separate event.
                    ChangeMusicState("Battle_loop");
                    PauseMusic(true);
                    break;
                case "SwampGeneration":
                    switch (gameStage) {
                        case Architecture.GameStage.Swamp1:
                            PlayMusic(new FmodAudioData("Music/Swamp"));
                            break;
                        case Architecture.GameStage.Swamp2:
                            PlayMusic(new FmodAudioData("Music/Swamp"));
                            ChangeMusicState("Main_loop");
                            FadeInMusic(fadeTime);
                            break;
                        default:
                            PlayMusic(new FmodAudioData("Music/Swamp"));
                            break;
                    }

                    break;
                case "SwampEliteLocation":
                    PlayMusic(new FmodAudioData("Music/SwampElite"));
                    PauseMusic(true);
                    break;
                case "SwampBossLocation":
                    PlayMusic(new FmodAudioData("Music/Swamp"));
                    ChangeMusicState("Battle_loop");
                    PauseMusic(true);
                    break;
                case "WastelandGeneration":
                    // Only Wasteland1 plays the track plainly; every other stage, not just
                    // Wasteland2, gets Main_loop with a fade-in.
                    if (gameStage == Architecture.GameStage.Wasteland1) {
                        PlayMusic(new FmodAudioData("Music/Wasteland"));
                    } else {
                        PlayMusic(new FmodAudioData("Music/Wasteland"));
                        ChangeMusicState("Main_loop");
                        FadeInMusic(fadeTime);
                    }

                    break;
                case "WastelandEliteLocation":
                    PlayMusic(new FmodAudioData("Music/WastelandElite"));
                    PauseMusic(true);
                    break;
                case "WastelandBossLocation":
                    PlayMusic(new FmodAudioData("Music/Wasteland"));
                    ChangeMusicState("Battle_loop");
                    PauseMusic(true);
                    break;
                case "CastleGeneration":
                    switch (gameStage) {
                        case Architecture.GameStage.Castle1:
                            PlayMusic(new FmodAudioData("Music/Castle"));
                            break;
                        // Castle3 switches to a separate escape track; Castle1 plays plainly and
                        // all other stages get Main_loop with a fade-in.
                        case Architecture.GameStage.Castle3:
                            PlayMusic(new FmodAudioData("Music/CastleEscape"));
                            break;
                        default:
                            PlayMusic(new FmodAudioData("Music/Castle"));
                            ChangeMusicState("Main_loop");
                            FadeInMusic(fadeTime);
                            break;
                    }

                    break;
                case "CastleEliteLocation":
                    PlayMusic(new FmodAudioData("Music/CastleElite"));
                    PauseMusic(true);
                    break;
                case "CastleBossLocation":
                    PlayMusic(new FmodAudioData("Music/Castle"));
                    ChangeMusicState("Battle_loop");
                    PauseMusic(true);
                    break;
                case "ForestBase":
                    PlayMusic(gameStage == Architecture.GameStage.Castle3
                        ? new FmodAudioData("Music/ForestBase")
                        : new FmodAudioData("Music/ForestBase"));
                    break;
                case "SwampBase":
                    PlayMusic(new FmodAudioData("Music/SwampBase"));
                    break;
                case "WastelandBase":
                    PlayMusic(new FmodAudioData("Music/WastelandBase"));
                    break;
                default:
                    PlayMusic(new FmodAudioData("Music/Forest"));
                    break;
            }
        }

        /// <summary>
        /// Stops the previous music with fade-out and releases it before creating the new one, so
        /// music only ever holds the latest instance.
        /// </summary>
        public void PlayMusic(FmodAudioData fmodAudioData) {
            StopAllMusic(false);
            music = Play(fmodAudioData);
        }

        public void PauseMusic(bool value) {
            music.setPaused(value);
        }

        /// <summary>
        /// Sets the event's Condition parameter by label name, such as "Main_loop", "Battle_loop"
        /// or "Death".
        /// </summary>
        public void ChangeMusicState(string newCondition) {
            music.setParameterByNameWithLabel("Condition", newCondition);
        }

        /// <summary>
        /// With isDeath the music is not stopped but switched to the Death condition. In both cases
        /// it is then released unless isAutoRelease is false, and a released instance keeps playing
        /// until it stops.
        /// </summary>
        public void StopAllMusic(bool isDeath = false, bool isAutoRelease = true) {
            if (isDeath) {
                ChangeMusicState("Death");
            } else {
                music.stop(STOP_MODE.ALLOWFADEOUT);
            }

            if (isAutoRelease) music.release();
        }

        /// <summary>
        /// Sets the volume to zero, then each frame sets it to elapsed/fadeTime, and to exactly 1
        /// when the fadeTime timer fires; with fadeTime 2 the volume is 0.25 after 0.5 s. The
        /// lambdas read the music field each frame, so if PlayMusic replaces the track mid-fade,
        /// the new instance receives the remaining volume steps.
        /// </summary>
        public void FadeInMusic(float fadeTime) {
            float startTime = Time.time;
            music.setVolume(0f);

            Observable
                .EveryUpdate()
                .Select(_ => Time.time - startTime)
                .TakeUntil(Observable.Timer(TimeSpan.FromSeconds(fadeTime)).First())
                .Subscribe(
                    elapsedTime => music.setVolume(elapsedTime / fadeTime),
                    () => music.setVolume(1f)
                );
        }

        /// <summary>
        /// Applies FMOD event parameters to a given sound instance.
        /// </summary>
        private void ApplyParameters(EventInstance sound, Dictionary<string, float> parameters) {
            if (parameters == null) {
                return;
            }

            // Play calls this before start, so the event starts with these values already set.
            foreach (KeyValuePair<string, float> parameter in parameters) {
                sound.setParameterByName(parameter.Key, parameter.Value);
            }
        }

        public void Dispose() {
            StopAllMusic(false);
        }
    }
}
