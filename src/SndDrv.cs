/*
 * Plays music and sound effects on four channels through a per-frame request queue. bgm_req and
 * se_req only record a clip number and a loop flag per channel; snd_drv_ctrl later consumes each
 * pending request, loads the clip from a bundle by its formatted name and plays it. Channel 0
 * carries both looping music and one-shot jingles, and bgm_no keeps the music number so
 * jingle_play_chk can queue it again once the jingle ends. The AudioSources are created lazily on
 * the first request, and vol_set applies the stored volumes to them.
 */
using UnityEngine;

namespace Slb
{
	/// <summary>
	/// 音のチャンネル
	/// </summary>
	public static class AudioTable
	{
		public const int CH_BGM = 0;	// BGM (se_req ならジングル)
		public const int CH_MAX = 4;	// 1..3 : 効果音
	}

	/// <summary>
	/// サウンドドライバ
	/// 曲は data00.bin、効果音は効果音用バンドルから名前 "bgmNNN" / "seNNN" で読む。
	/// 要求は snd_drv_ctrl (毎フレーム) で鳴らす。
	/// </summary>
	public static class SndDrv
	{
		static AudioSource[] src;										// チャンネルごとの再生元
		/// <summary>
		/// One slot per channel, CH_MAX long; -1 means nothing is pending.
		/// </summary>
		static int[] req_no = { -1, -1, -1, -1 };						// 再生要求 (-1 : なし)
		static bool[] req_loop = new bool[AudioTable.CH_MAX];			// 要求がループ再生か
		/// <summary>
		/// vol_set applies index 0 to channel 0 and index 1 to channels 1 to 3.
		/// </summary>
		static float[] vol = { 1f, 1f, 1f };							// 0 : BGM, 1 : 効果音, 2 : ボイス
		static int bgm_no = -1;											// ループ中の曲 (ジングルの後に戻す)
		static bool jingle_flg;											// BGM チャンネルでジングル再生中

		// 音量設定 (0..1、負の値はそのまま)
		public static void vol_set(float bgm, float se, float voice) {
			if (bgm >= 0f) vol[0] = bgm;
			if (se >= 0f) vol[1] = se;
			if (voice >= 0f) vol[2] = voice;
			if (src != null) {
				for (int ch = 0; ch < AudioTable.CH_MAX; ch++) {
					src[ch].volume = vol[(ch == AudioTable.CH_BGM) ? 0 : 1];
				}
			}
		}

		// 効果音の要求 (CH_BGM ならジングル : 1回鳴らして曲に戻る)
		public static void se_req(int no, int ch) {
			req_no[ch] = no;
			req_loop[ch] = false;
			if (ch == AudioTable.CH_BGM) {
				jingle_flg = true;
			}
		}

		// 曲の要求 (ループ)
		public static void bgm_req(int no) {
			req_no[AudioTable.CH_BGM] = no;
			req_loop[AudioTable.CH_BGM] = true;
			bgm_no = no;
			jingle_flg = false;
		}

		// チャンネル停止
		public static void se_stop(int ch) {
			req_no[ch] = -1;
			if (ch == AudioTable.CH_BGM) {
				bgm_no = -1;
				jingle_flg = false;
			}
			if (src != null) {
				src[ch].Stop();
			}
		}

		// ジングルが終わったら曲に戻す
		public static void jingle_play_chk() {
			// Waits until snd_drv_ctrl has consumed the jingle request; before that, isPlaying
			// would still reflect the previous clip.
			if (!jingle_flg || req_no[AudioTable.CH_BGM] != -1) {
				return;
			}
			if (src == null || !src[AudioTable.CH_BGM].isPlaying) {
				jingle_flg = false;
				if (bgm_no >= 0) {
					req_no[AudioTable.CH_BGM] = bgm_no;
					req_loop[AudioTable.CH_BGM] = true;
				}
			}
		}

		// 毎フレーム : 要求を鳴らす
		public static void snd_drv_ctrl() {
			for (int ch = 0; ch < AudioTable.CH_MAX; ch++) {
				if (req_no[ch] < 0) {
					continue;
				}
				if (src == null) {
					GameObject obj = new GameObject("SndDrv");
					src = new AudioSource[AudioTable.CH_MAX];
					for (int i = 0; i < AudioTable.CH_MAX; i++) {
						src[i] = obj.AddComponent<AudioSource>();
					}
					// Negative arguments keep the stored values, so this only pushes the current
					// volumes onto the new sources.
					vol_set(-1f, -1f, -1f);
				}
				bool bgm = (ch == AudioTable.CH_BGM);
				src[ch].Stop();
				src[ch].clip = clip_get(bgm ? gameSystem.GSYS.get_bgm_bundle_name() : gameSystem.GSYS.get_se_bundle_name(),
										string.Format(bgm ? "bgm{0:D3}" : "se{0:D3}", req_no[ch]));
				src[ch].loop = req_loop[ch];
				// A missing clip leaves the channel stopped without error, and the request is
				// still cleared below.
				if (src[ch].clip != null) {
					src[ch].Play();
				}
				req_no[ch] = -1;
			}
		}

		// バンドルから音を読む (ないときは null)
		static AudioClip clip_get(string bundle_name, string name) {
			AssetBundle bundle = AssetBundle.LoadFromFile(bundle_name);
			if (bundle == null) {
				return null;
			}
			AudioClip clip = bundle.LoadAsset(name) as AudioClip;
			// Unload(false) releases the bundle but keeps the clip that was already loaded.
			bundle.Unload(false);
			return clip;
		}
	}
}
