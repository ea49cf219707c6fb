/*
 * Runs timed camera image effects from one shared static list. The caller creates a subclass,
 * gives it its camera effect component, calls Init with {power, frames} and adds it to _list
 * itself. Draw runs once per frame and counts down each timed entry, turning it off and removing
 * it when it reaches zero. Entries started with zero frames stay until ResetImageEfeList turns
 * every entry off and empties the list.
 */
using System.Collections.Generic;

/// <summary>
/// 画面効果 (スクリプトの TWIRL / VORTEX / VIGNETTE / SEPIA / BLOOM)
/// Init の num[0] が強さ、num[1] が続くフレーム数 (0 : リセットまで続く)。
/// </summary>
public abstract class ImageEffect
{
	public static List<ImageEffect> _list = new List<ImageEffect>();

	int time;	// 残りフレーム (0 : 無期限)

	public void Init(int[] num) {
		// num needs at least two elements: num[0] is passed to On as the power and num[1] sets the
		// frame count.
		time = num[1];
		On(num[0]);
	}

	protected abstract void On(int power);		// 効果を付ける
	protected abstract void Off();				// 効果を消す

	// 毎フレーム : 時間の切れた効果を消す
	public static void Draw() {
		// Walks backwards so that RemoveAt does not shift the next unvisited entry into an index
		// already passed.
		for (int i = _list.Count - 1; i >= 0; i--) {
			ImageEffect efe = _list[i];
			// A time of zero or less is never decremented, so such an effect stays until reset;
			// with time 2, the first frame leaves 1 and the second reaches 0 and removes it.
			if (efe.time > 0 && --efe.time == 0) {
				efe.Off();
				_list.RemoveAt(i);
			}
		}
	}

	// 全部消す
	public static void ResetImageEfeList() {
		foreach (ImageEffect efe in _list) {
			efe.Off();
		}
		_list.Clear();
	}
}

// ねじれ (角度 power 度)
public class Twirl : ImageEffect
{
	public UnityStandardAssets.ImageEffects.Twirl effect;
	protected override void On(int power) { effect.angle = power; effect.enabled = true; }
	protected override void Off() { effect.enabled = false; }
}

// 渦 (角度 power 度)
public class Vortex : ImageEffect
{
	public UnityStandardAssets.ImageEffects.Vortex effect;
	protected override void On(int power) { effect.angle = power; effect.enabled = true; }
	protected override void Off() { effect.angle = 0f; effect.enabled = false; }
}

// 周辺減光 (強さ power / 100)
public class Vignette : ImageEffect
{
	public UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration effect;
	/// <summary>
	/// The integer power is scaled down, so 50 gives an intensity of 0.5.
	/// </summary>
	protected override void On(int power) { effect.intensity = power / 100f; effect.enabled = true; }
	protected override void Off() { effect.enabled = false; }
}

// セピア
public class SepiaTone : ImageEffect
{
	public UnityStandardAssets.ImageEffects.SepiaTone effect;
	protected override void On(int power) { effect.enabled = true; }
	protected override void Off() { effect.enabled = false; }
}

// ブルーム (強さ power / 100)
public class Bloom : ImageEffect
{
	public UnityStandardAssets.ImageEffects.Bloom effect;
	protected override void On(int power) { effect.bloomIntensity = power / 100f; effect.enabled = true; }
	protected override void Off() { effect.enabled = false; }
}
