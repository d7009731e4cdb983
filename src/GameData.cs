using System;

/// <summary>
/// The Serializable attribute lets serializers that honour it write and read the private fields
/// below along with public ones. Renaming, retyping or removing a field therefore changes the
/// stored shape that earlier saved data has to match.
/// </summary>
[System.Serializable]
internal class GameData
{
	/// <summary>
	/// A new instance starts with every flag false and every counter zero. Any other starting value
	/// has to be set through the setters.
	/// </summary>
	bool isGameStartedFirstTime;
	bool isMusicOn;
	bool isVibrationOn;
	bool canShowAds;
	int bestScore;
	int playerLevel;
	int coins;
	/// <summary>
	/// Counters are stored exactly as given. No setter here increments, clamps or rejects negative
	/// values, so callers keep the running totals and handle overflow themselves.
	/// </summary>
	int totalRewardAdsShown;
	int totalRewardAdsFinished;
	int totalClickOnRewardAds;
	int totalFullAdsShown;
	int totalFullAdsFinished;
	int totalClickOnFullAds;
	int bannerAdsShow;
	int bannerAdsClicked;
	int totalSessions;
	/// <summary>
	/// This is an int, so any fractional amount has to be scaled or rounded before it is passed in.
	/// </summary>
	int totalIAPRevenue;
	int songEnd;
	int songStart;

	/// <summary>
	/// Each set/get pair below only copies one field in or out, with no side effects. The order of
	/// calls between different pairs does not matter.
	/// </summary>
	public void setTotalRewardAdsShown(int totalRewardAdsShown)
	{
		this.totalRewardAdsShown = totalRewardAdsShown;
	}

	public int getTotalRewardAdsShown()
	{
		return totalRewardAdsShown;
	}

	public void setTotalRewardAdsFinished(int totalRewardAdsFinished)
	{
		this.totalRewardAdsFinished = totalRewardAdsFinished;
	}

	public int getTotalRewardAdsFinished()
	{
		return totalRewardAdsFinished;
	}

	public void setTotalClickOnRewardAds(int totalClickOnRewardAds)
	{
		this.totalClickOnRewardAds = totalClickOnRewardAds;
	}

	public int getTotalClickOnRewardAds()
	{
		return totalClickOnRewardAds;
	}

	public void setTotalFullAdsShown(int totalFullAdsShown)
	{
		this.totalFullAdsShown = totalFullAdsShown;
	}

	public int getTotalFullAdsShown()
	{
		return totalFullAdsShown;
	}

	public void setTotalFullAdsFinished(int totalFullAdsFinished)
	{
		this.totalFullAdsFinished = totalFullAdsFinished;
	}

	public int getTotalFullAdsFinished()
	{
		return totalFullAdsFinished;
	}

	public void setTotalClickOnFullAds(int totalClickOnFullAds)
	{
		this.totalClickOnFullAds = totalClickOnFullAds;
	}

	public int getTotalClickOnFullAds()
	{
		return totalClickOnFullAds;
	}

	public void setBannerAdsShow(int bannerAdsShow)
	{
		this.bannerAdsShow = bannerAdsShow;
	}

	public int getBannerAdsShow()
	{
		return bannerAdsShow;
	}

	public void setBannerAdsClicked(int bannerAdsClicked)
	{
		this.bannerAdsClicked = bannerAdsClicked;
	}

	public int getBannerAdsClicked()
	{
		return bannerAdsClicked;
	}

	public void setTotalIAPRevenue(int totalIAPRevenue)
	{
		this.totalIAPRevenue = totalIAPRevenue;
	}

	public int getTotalIAPRevenue()
	{
		return totalIAPRevenue;
	}

	public void setSongEnd(int songEnd)
	{
		this.songEnd = songEnd;
	}

	public int getSongEnd()
	{
		return songEnd;
	}

	public void setSongStart(int songStart)
	{
		this.songStart = songStart;
	}

	public int getSongStart()
	{
		return songStart;
	}

	public void setTotalSessions(int totalSessions)
	{
		this.totalSessions = totalSessions;
	}

	public int getTotalSessions()
	{
		return totalSessions;
	}

	public void setCanShowAds(bool canShowAds)
	{
		this.canShowAds = canShowAds;
	}

	public bool getCanShowAds()
	{
		return canShowAds;
	}

	public void setIsGameStartedFirstTime(bool isGameStartedFirstTime)
	{
		this.isGameStartedFirstTime = isGameStartedFirstTime;
	}

	public bool getIsGameStartedFirstTime()
	{
		return isGameStartedFirstTime;
	}

	public void setMusicOn(bool isMusicOn)
	{
		this.isMusicOn = isMusicOn;
	}

	public bool getMusicOn()
	{
		return isMusicOn;
	}

	public void setVibrationOn(bool isVibrationOn)
	{
		this.isVibrationOn = isVibrationOn;
	}

	public bool getVibrationOn()
	{
		return isVibrationOn;
	}

	/// <summary>
	/// The best score is overwritten unconditionally, so the caller must compare against the old
	/// best before calling.
	/// </summary>
	public void setBestScore(int bestScore)
	{
		this.bestScore = bestScore;
	}

	public int getBestScore()
	{
		return bestScore;
	}

	public void setPlayerLevel(int playerLevel)
	{
		this.playerLevel = playerLevel;
	}

	public int getPlayerLevel()
	{
		return playerLevel;
	}

	/// <summary>
	/// setDiamonds and getDiamonds read and write the coins field, and no other member touches it.
	/// </summary>
	public void setDiamonds(int coins)
	{
		this.coins = coins;
	}

	public int getDiamonds()
	{
		return coins;
	}
}
