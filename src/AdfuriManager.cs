/*
 * Keeps one instance alive across scene loads and forwards movie-reward and interstitial calls to
 * the two ad components in its public fields.
 */
using UnityEngine;

public class AdfuriManager : SingletonMonoBehaviour<AdfuriManager> {

	public AdfurikunUtility adfuri;
	public AdfurikunMovieRewardUtility adfuri_movie;

	private const string ADFURIKUN_APPID = "YOUR_ADFURIKUN_APP_ID";


	void Start() {

		// A duplicate removes only this component, leaving its GameObject in place.
		if (this != SingletonMonoBehaviour<AdfuriManager>.Instance) {
			Destroy(this);
			return;
		}

		DontDestroyOnLoad(this.gameObject);
	}



	public void setMovieRewardSrcObject (GameObject obj) {

		adfuri_movie.setMovieRewardSrcObject (obj);
	}


	public void playMovieReward () {

		adfuri_movie.playMovieReward ();
	}


	public bool IsMovieReady () {

		return adfuri_movie.isPreparedMovieReward ();
	}

	public void ShowInterstitial() {

		adfuri.showIntersAd(this.gameObject, 0);
	}
}
