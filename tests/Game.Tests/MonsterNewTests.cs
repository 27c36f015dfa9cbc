using UnityEngine;
using Xunit;

// Job 16: the new-monster popup the result opens when a stage beat a monster not beaten before.
public class MonsterNewTests
{
	// A member past the first stage (a level-2 record: level 1's first stage is the tutorial) beats the first monster for the first time: after the result's flying cherries the
	// popup shows monster 001's name and picture and gives a gem; its close lets the result go on.
	[Fact]
	public void AFirstBeatenMonsterIsShownAsNewWithAGemAndClosingLetsTheResultGoOn()
	{
		Play.ToStage(2);
		Assert.True(Play.Until(() => GameManager.instanse.State == GameState.ePlay));
		Play.PlayUntil(() => GameManager.instanse.State != GameState.ePlay);
		Assert.True(Global._bossKillCount > 0);	// the first monster beaten, never beaten before (_bossKillLevel 0)
		Assert.True(Play.Until(() => Play.Find<PopupResult>() != null));
		int gems = Global._gemCount;
		for (int i = 0; i < 20 && Play.Find<PopupMonsterNew>() == null; i++)
		{
			if (Play.Find<PopupMessage>() != null)	// the stage's event messages
				Play.Run("tap PopupMessage BtnYes");
			else if (Play.Find<PopupNewBestRecord>() != null)
				Play.Run("tap PopupNewBestRecord BtnClose");
			Play.Run("wait 1");
		}
		PopupMonsterNew popup = Play.Find<PopupMonsterNew>();
		Assert.NotNull(popup);
		Play.Run("wait 2");
		Assert.Equal(0, popup._index);
		Assert.Equal(Global.instanse.GetString(EString.eMonsterText), popup._name.text);
		Assert.Equal("001", popup._texture.mainTexture.name);
		Assert.Equal(Global.instanse.GetString(EString.eMessageBox_NewMonster), popup._description.Text);
		Assert.True(popup._textureNew.gameObject.activeSelf);
		Assert.Equal(gems + 1, Global._gemCount);
		Assert.True(PopupResult.instanse._waitNewBossPopup);
		Play.Run("tap PopupMonsterNew BtnClose", "wait 1");
		Assert.Null(Play.Find<PopupMonsterNew>());
		Assert.False(PopupResult.instanse._waitNewBossPopup);
		Assert.Equal(Global._bossKillCount, Global._bossKillLevel);
	}
}
