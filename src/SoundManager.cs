/*
 * Plays music, effects and voice lines through one object that survives scene loads. Awake adds
 * one looping source for music and 16 sources each for effects and voices. Callers reach it
 * through Instance and pass an index into the BGM, SE or Voice clip arrays. soundOnFlg, loaded
 * from and saved to SOUND_FLG, gates every play and stop call, while the volume settings are
 * copied to all sources every frame.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	protected static SoundManager instance;
	public static int soundOnFlg;	//0:ミュート 1:サウンドオン	//サウンドフラグ

	private AudioSource BGMsource;		//BGM用
	//複数鳴らしたいならSEsourcesとVoiceSourcesの要素を増やしてください
	private AudioSource[] SEsources = new AudioSource[16];	//SE用
	private AudioSource[] VoiceSources = new AudioSource[16];	//ボイス用

	public AudioClip[] BGM;			//BGM管理用配列
	public AudioClip[] SE;			//SE管理用配列
	public AudioClip[] Voice;		//ボイス管理用配列
	public SoundVolume volume = new SoundVolume();						//インスペクタで音量調整できるようにするクラスを読み込み

	//どこからでも呼び出せるために宣言
	public static SoundManager Instance {
		// Looks the object up on first use and caches it; logs an error and returns null when none
		// exists.
		get {
			if(instance == null) {
				//FindObjectでインスタンス取得
				instance = (SoundManager)FindObjectOfType(typeof(SoundManager));

				if(instance == null) {
					Debug.LogError("SoundManager Instance Error");
				}
			}

			return instance;
		}
	}

	private void Awake()
	{
		//SoundManager管理
		GameObject[] obj = GameObject.FindGameObjectsWithTag("SoundManager");
		// If another object with the SoundManager tag already exists, this copy destroys itself,
		// so only one carries on across scene loads.
		if(obj .Length > 1){
			//2つ目以降のオブジェクトは削除
			Destroy (this.gameObject);
		}else{
			//1つ目のオブジェクトはシーンが変わっても消えない
			DontDestroyOnLoad (this.gameObject);
		}

		//Soundフラグ管理
		soundOnFlg = PlayerPrefs.GetInt("SOUND_FLG",1);	//音をONにする

		//BDMの管理
		BGMsource = gameObject.AddComponent<AudioSource>();		//BGM用のAudioSourceを追加
		BGMsource.loop = true;		//ループ設定

		//音データとは別に再生するものを同時に鳴らす場合、音データと同じ数またはそれ以上のAudioSourceをアタッチしてください
		//SEのsources管理
		for(int i = 0; i < SEsources.Length; i++)		//SE音源の数だけAudioSourceをアタッチ
		{
			SEsources[i] = gameObject.AddComponent<AudioSource>();
		}
		//Voiceのsources管理
		for(int i = 0; i < VoiceSources.Length; i++)		//Voice音源の数だけAudioSourceをアタッチ
		{
			VoiceSources[i] = gameObject.AddComponent<AudioSource>();
		}	
	}

	//毎フレーム音量とミュートを反映します
	private void Update()
	{
		//音データを再生する場合、ここを取得したいAudioSourceの数と同じだけ記述してください

		BGMsource.mute = volume.Mute;			//BGMのミュートを実行
		foreach(AudioSource s in SEsources){
			s.mute = volume.Mute;				//SEのミュートを実行(各要素に対して)
		}
		foreach(AudioSource s in VoiceSources){
			s.mute = volume.Mute;				//Voiceのミュートを実行(各要素に対して)
		}
		BGMsource.volume = volume.BGM;			//BGMの音量調節を実行
		foreach(AudioSource s in SEsources){
			s.volume = volume.SE;				//SEの音量調節を実行(各要素に対して)
		}
		foreach(AudioSource s in VoiceSources){
			s.volume = volume.Voice;			//Voiceの音量調節を実行(各要素に対して)
		}

	}

	//BGM用関数
	//引数に配列の番号を指定することで実行できます
	public void PlayBGM(int index)
	{
		//indexが正常な値かチェック & soundFlgがtrueの場合実行不可
		if(0 > index || BGM.Length <= index || soundOnFlg == 0)
		{
			return;
		}
		//同じBGMを連続で再生されないようにする
		if(BGMsource.clip == BGM[index])
			return;

		// Reached only with a different clip, because a matching clip returns above and leaves the
		// music playing uninterrupted.
		BGMsource.Stop();					//再生中のBGMを停止する
		BGMsource.clip = BGM[index];		//再生するBGMを指定する
		BGMsource.Play();					//BGMを再生
	}

	//BGM停止用関数
	public void StopBGM()
	{
		// While sound is off, stop calls do nothing, so music has to be stopped before the flag is
		// cleared.
		if(soundOnFlg == 0){return;}	//サウンドOFF

		BGMsource.Stop();					//BGMを停止する
		BGMsource.clip = null;				//etc.再生していたBGMをNullにしておく
	}

	//SE用関数
	//引数に配列の番号を指定することで実行できます
	public void PlaySE(int index)
	{
		//indexが正常な値かチェック & soundFlgがtrueの場合実行不可
		if(0 > index || SE.Length <= index || soundOnFlg == 0)
		{
			return;
		}
		// Takes the first idle source; if all 16 are busy, the effect is dropped.
		foreach(AudioSource s in SEsources)	//空いているAudioSourceを選び音を再生する
		{
			if(!s.isPlaying)				//再生されていないAudioSourceを発見した場合処理を行う
			{
				s.clip = SE[index];			//再生する曲を変更する
				s.Play();					//再生
				break;
			}
		}
	}

	//SE停止用関数
	public void StopSE()
	{
		if(soundOnFlg == 0){return;}	//サウンドOFF

		foreach(AudioSource s in SEsources){
			s.Stop();						//SEを停止する
			s.clip = null;					//etc.再生していたSEをNullにしておく
		}

	}

	//Voice用関数
	//引数に配列の番号を指定することで実行できます
	public void PlayVoice(int index)
	{
		//indexが正常な値かチェック & soundFlgがfalseの場合実行不可
		if(0 > index || Voice.Length <= index || soundOnFlg == 0)
		{
			return;
		}

		// Same first-idle-source rule as effects; the voice line is dropped when all 16 are busy.
		foreach(AudioSource s in VoiceSources)	//空いているAudioSourceを選び音を再生する
		{
			if(!s.isPlaying)				//再生されていないAudioSourceを発見した場合処理を行う
			{
				s.clip = Voice[index];		//再生する曲を変更する
				s.Play();					//再生
				break;
			}
		}
	}

	//Voice停止用関数
	public void StopVoice()
	{
		if(soundOnFlg == 0){return;}	//サウンドOFF

		foreach(AudioSource s in VoiceSources){
			s.Stop();						//Voiceを停止する
			s.clip = null;					//etc.再生していたVoiceをNullにしておく
		}
	}

	/// <summary>
	/// Flips the flag between 1 and 0 and saves it at once; it neither starts nor stops playback,
	/// which callers do around it.
	/// </summary>
	public void updateSoundFlg(){
		if(soundOnFlg == 1)
		{
			soundOnFlg = 0;
		}else{
			soundOnFlg = 1;
		}
		PlayerPrefs.SetInt("SOUND_FLG",soundOnFlg);	//音フラグを保存
		PlayerPrefs.Save();
	}

	//BGM番号
	public static class Bgm {
		public const int part2 = 1;
		public const int part3 = 2;
	}

	//SE番号
	public static class Se {
		public const int se00 = 0;
		public const int se01 = 1;
		public const int se02 = 2;
		public const int se03 = 3;
		public const int se04 = 4;
		public const int se05 = 5;
		public const int se06 = 6;
		public const int se07 = 7;
		public const int se08 = 8;
		public const int se09 = 9;
		public const int se10 = 10;
		public const int se11 = 11;
	}

}

//音量調節クラス
[System.Serializable]	//インスペクタに表示するための宣言
public class SoundVolume
{
	public bool Mute;				//ミュートのon/off
	public float BGM = 1;		//BGMの音量
	public float Voice = 1;		//Voiceの音量
	public float SE = 1;			//SEの音量

	//音量調節用配列のリセット
	public void Init()
	{
		BGM = 1;
		Voice = 1;
		SE = 1;
		Mute = false;
	}
}
