/*
 * Static switches that move the game between modes: in-game, map, Tippsie, chest, pause menu,
 * pre-cutscene and cutscene. Each mode pauses every update, coroutine and sprite-animation layer
 * except the ones it needs, chooses the audio and input layers, resets input and sets
 * Time.timeScale. The Audio coroutine layer is unpaused in every mode, so track fades keep
 * running. Map, Tippsie and PreCutscene pause playing AudioSources except "bg_" ones, PauseMenu
 * pauses them all, and Game resumes and clears whatever they collected.
 */
using UnityEngine;
using Coroutines;
using Core;
using System;
using System.Collections.Generic;

public class Pauser {
	/// <summary>
	/// Shared by all modes until Game empties it. A source that is already paused reports isPlaying
	/// as false, so entering a second pausing mode before Game does not add it twice.
	/// </summary>
	static List<AudioSource> pausedSources = new List<AudioSource>();
	public static void Game() {
		// A few things to watch out for:
		// Pausing and unpausing layers can be done as often as needed, but unpausing individual components has to be done through the appropriate call.
		// e.g. coroutine.Pause(false), updateManager.SetPause(UpdateLayer, false)
		
		UpdateManager.PauseAllExcept(UpdateLayer.World);
		// PauseAllExcept keeps one layer running; each SetPause(..., false) that follows adds
		// another layer to the running set.
		UpdateManager.SetPause(UpdateLayer.GuiIngame, false);
		UpdateManager.SetPause(UpdateLayer.Player, false);
		
		Services.CoroutineManager.PauseAllExcept(CoroutineLayer.World);
		Services.CoroutineManager.SetPause(CoroutineLayer.GuiIngame, false);
		Services.CoroutineManager.SetPause(CoroutineLayer.Player, false);
		Services.CoroutineManager.SetPause(CoroutineLayer.Audio, false);
		
		SpriteAnimationPump.PauseAllExcept(SpriteLayer.GameLayers);
		SpriteAnimationPump.SetPause(SpriteLayer.GuiIngame, false);
		SpriteAnimationPump.SetPause(SpriteLayer.MapPlayerItem, false);
		
		Services.AudioManager.SwitchLayer(AudioManager.AudioLayer.World);

		Input.Manager.CurrentLayer = Input.Layer.InGame;
		Input.Manager.Reset();

		// Restores normal time after Map, Chest, PauseMenu or Cutscene set it to 0.
		Time.timeScale = 1f;
		
		foreach (AudioSource source in pausedSources)
		{
			// A source destroyed while paused compares equal to null in Unity and is skipped.
			if (source != null)
			source.Play();
		}
		
		// Cleared so the next pause starts with an empty list.
		pausedSources.Clear();
	}
	
	public static void Map() {
		UpdateManager.PauseAllExcept(UpdateLayer.Map);
		
		Services.CoroutineManager.PauseAllExcept(CoroutineLayer.Map);
		Services.CoroutineManager.SetPause(CoroutineLayer.Audio, false);
		
		SpriteAnimationPump.PauseAllExcept(SpriteLayer.Map);
		
		Services.AudioManager.SwitchLayer(AudioManager.AudioLayer.Map);

			Input.Manager.CurrentLayer = Input.Layer.Map;

		Input.Manager.Reset();

		// Time-scaled motion stops on the map, whereas Tippsie and PreCutscene keep the scale at
		// 1.
		Time.timeScale = 0f;
		
		pauseAllExceptBackground();
		
	}
	
	public static void Tippsie() {
		UpdateManager.PauseAllExcept(UpdateLayer.Tippsie);

		
		Services.CoroutineManager.PauseAllExcept(CoroutineLayer.Tippsie);
		Services.CoroutineManager.SetPause(CoroutineLayer.Audio, false);
		
		SpriteAnimationPump.PauseAllExcept(SpriteLayer.GuiDialog);
		
		Services.AudioManager.SwitchLayer(AudioManager.AudioLayer.Tippsie);

		Input.Manager.CurrentLayer = Input.Layer.InTippsie;
		
		Input.Manager.Reset();
		
		Time.timeScale = 1f;
		
		pauseAllExceptBackground();
	}
	
	public static void Chest() {
		UpdateManager.PauseAllExcept(UpdateLayer.Player);
		UpdateManager.SetPause(UpdateLayer.GuiIngame, false);
		
		Services.CoroutineManager.PauseAllExcept(CoroutineLayer.Player);
		Services.CoroutineManager.SetPause(CoroutineLayer.GuiIngame, false);
		Services.CoroutineManager.SetPause(CoroutineLayer.Audio, false);
		
		SpriteAnimationPump.PauseAllExcept(SpriteLayer.MapPlayerItem);
		SpriteAnimationPump.SetPause(SpriteLayer.GuiIngame, false);
		
		Services.AudioManager.SwitchLayer(AudioManager.AudioLayer.Chest);

		Input.Manager.CurrentLayer = Input.Layer.InChest;
		
		Input.Manager.Reset();
		
		Time.timeScale = 0f;
	}
	
	public static void PauseMenu() {
		UpdateManager.PauseAllExcept(UpdateLayer.PauseMenu);
		Services.CoroutineManager.PauseAllExcept(CoroutineLayer.PauseMenu);
		Services.CoroutineManager.SetPause(CoroutineLayer.Audio, false);
		SpriteAnimationPump.PauseAllExcept(SpriteLayer.GuiIngamePaused);
		
		Services.AudioManager.SwitchLayer(AudioManager.AudioLayer.PauseMenu);
		
		Input.Manager.CurrentLayer = Input.Layer.InMenu;
		
		Input.Manager.Reset();
		
		Time.timeScale = 0f;
		pauseAllAudio();
	}
	
	/// <summary>
	/// Unlike Cutscene, this keeps the World coroutine layer running, does not switch the audio
	/// layer and keeps the time scale at 1.
	/// </summary>
	public static void PreCutscene() {
		UpdateManager.PauseAllExcept(UpdateLayer.Cutscene);
		Services.CoroutineManager.PauseAllExcept(CoroutineLayer.Cutscene);
		Services.CoroutineManager.SetPause(CoroutineLayer.World, false);
		Services.CoroutineManager.SetPause(CoroutineLayer.Audio, false);
		SpriteAnimationPump.PauseAllExcept(SpriteLayer.Cutscene);
		
		// StopFingMoving runs while the input layer is Disabled, and only afterwards is the layer
		// set to PreCutscene.
		Input.Manager.CurrentLayer = Input.Layer.Disabled;
		Services.Player.StopFingMoving();
		Input.Manager.CurrentLayer = Input.Layer.PreCutscene;
		
		Input.Manager.Reset();
		
		Time.timeScale = 1f;
		
		pauseAllExceptBackground();
	}
	
	public static void Cutscene() {
		UpdateManager.PauseAllExcept(UpdateLayer.Cutscene);
		Services.CoroutineManager.PauseAllExcept(CoroutineLayer.Cutscene);
		Services.CoroutineManager.SetPause(CoroutineLayer.Audio, false);
		SpriteAnimationPump.PauseAllExcept(SpriteLayer.Cutscene);
		
		Services.AudioManager.SwitchLayer(AudioManager.AudioLayer.Cutscene);
		
		Input.Manager.CurrentLayer = Input.Layer.Cutscene;
		
		Input.Manager.Reset();
		
		Time.timeScale = 0f;
	}
	
	/// <summary>
	/// FindObjectsOfType returns active objects only. Every enabled source that is playing gets
	/// paused and recorded so that Game can resume it.
	/// </summary>
	private static void pauseAllAudio() {
		UnityEngine.Object[] objects = GameObject.FindObjectsOfType(typeof(AudioSource));
		foreach (UnityEngine.Object o in objects) {
			AudioSource source = (AudioSource)o;
			if (source != null) {
				if (source.enabled && source.isPlaying) {
	    			// Previously playing, so it will resume
	    			pausedSources.Add(source);
					source.Pause ();
				}
			}
		}
	}
	
	private static void pauseAllExceptBackground() {
		UnityEngine.Object[] objects = GameObject.FindObjectsOfType(typeof(AudioSource));
		foreach (UnityEngine.Object o in objects) {
			AudioSource source = (AudioSource)o;
			if (source != null) {
				// Sources on GameObjects whose names start with "bg_" are left playing in these
				// modes.
				if (source.enabled && source.isPlaying && !source.gameObject.name.StartsWith("bg_")) {
	    			// Previously playing, so it will resume
	    			pausedSources.Add(source);
					source.Pause ();
				}
			}
		}
	}
}
