using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Copies and scene objects as Unity's serializer makes them, and the jobs that rest on them.</summary>
	[Collection("GameServer")]
	public class EngineCopyTests : GameTest
	{
		public EngineCopyTests(GameServerFixture server) : base(server) { }

		[Serializable]
		public class Slot { public GameObject target; }

		public class Holder : MonoBehaviour
		{
			public List<int> kept = new List<int>();
			public Slot slot;
			private List<int> m_Own = new List<int>();
			public List<int> Own { get { return m_Own; } }
		}

		/// <summary>Instantiate copies the serialized fields by value (a reference inside the copied tree points at the copy's object),
		/// while a field the serializer leaves out starts as the new object's own.</summary>
		[Fact]
		public void ACopyTakesOnlyTheSerializedFields()
		{
			GameObject go = new GameObject("Holder");
			GameObject child = new GameObject("Child");
			child.transform.SetParent(go.transform, false);
			Holder holder = go.AddComponent<Holder>();
			holder.kept.Add(1);
			holder.Own.Add(2);
			holder.slot = new Slot { target = child };

			Holder copy = UnityEngine.Object.Instantiate(holder);
			Assert.Equal(new[] { 1 }, copy.kept);
			Assert.NotSame(holder.kept, copy.kept);
			Assert.Empty(copy.Own);
			Assert.NotSame(holder.slot, copy.slot);
			Assert.Same(copy.transform.Find("Child").gameObject, copy.slot.target);
		}


		/// <summary>Each result view is a copy of the scene's prefab: the second draw's view shows its own card, as the first does.</summary>
		[Fact]
		public void TwoDrawsInARowEachShowTheirCard()
		{
			BootToNormalMap();
			Click(GameObject.Find("GashaButton"));
			Assert.True(Engine.RunUntil(() => App.CurrentScene == AppSystemManager.SceneId.Gacha && !App.IsSceneChanging && GachaSceneManager.GetInstance().IsSceneInitialized(), 30f));
			Click(GameObject.Find("SingleButton"));
			for (int draw = 0; draw < 2; draw++)
			{
				// the result's draw again button opens the confirmation
				if (draw > 0) Tap(null, "RetryGachaButton");
				object before = GamePlayData.GetInstance().GetApiData(ApiDataType.gasha_do);
				Tap(Find<GachaConfirmWindow>, "OnYes");
				Assert.True(Engine.RunUntil(() => GamePlayData.GetInstance().GetApiData(ApiDataType.gasha_do) != before, 30f));
				GameObject skip = GachaEffectManager.GetInstance().transform.Find("SkipButton").gameObject;
				Assert.True(Engine.RunUntil(() => skip.activeSelf, 30f));
				Click(skip);
				Assert.True(Engine.RunUntil(() => Find<GachaResultList>() != null && Find<GachaResultList>().isEndCardLoad && Find<GachaConfirmWindow>() == null, 30f));
				Assert.NotEqual(CardDataDefine.Rarity.None, Find<GachaResultList>().transform.Find("Card").GetComponent<CardRenderer>().CharaRarity());
			}
		}
	}
}
