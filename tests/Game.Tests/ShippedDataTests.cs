using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The shipped data (master tables, bundles, stages, lessons) as the booted game reads it.</summary>
	[Collection("GameServer")]
	public class ShippedDataTests : GameTest
	{
		public ShippedDataTests(GameServerFixture server) : base(server) { }

		private static SoundManager Sound { get { return SingletonMonoBehaviour<SoundManager>.GetInstance(); } }

		/// <summary>The tracks now playing, by their sound id.</summary>
		private static List<SoundFileSettingMasterData.SoundFileIds> Playing()
		{
			List<SoundFileSettingMasterData.SoundFileIds> ids = new List<SoundFileSettingMasterData.SoundFileIds>();
			foreach (AppSoundTrack track in Sound.GetComponentsInChildren<AppSoundTrack>())
				if (track.IsPlaying() && track.TrackAudioSource.clip != null) ids.Add(track.PlaySoundId);
			return ids;
		}

		[Fact]
		public void TheMapsBgmAndATappedButtonsSePlay()
		{
			BootToNormalMap();
			Assert.True(Engine.RunUntil(() => Playing().Contains(SoundFileSettingMasterData.SoundFileIds.BGM_Map), 10f));
			Assert.Equal(SoundFileSettingMasterData.SoundFileIds.BGM_Map, Sound.GetCurrentBgmId());

			Click(GameObject.Find("GashaButton"));
			Assert.True(Engine.RunUntil(() => Playing().Contains(SoundFileSettingMasterData.SoundFileIds.SE_BtnSelect), 10f));
		}
	}
}
