/*
 * Decides whether play should be blocked by combining a flag saved in MTPlayerPrefs with a
 * one-time country lookup over the network. Init stores the prefs key and the banned country
 * codes, and the first status query starts a coroutine that sets the status to Pass or Ban when
 * the request succeeds. Once a Ban has been seen it is written to the saved flag, so every later
 * check returns true without needing the lookup. Until the coroutine finishes, the status reads
 * Checking and the player is not treated as banned.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace QuabeRex {
    public class BanChecker : MonoBehaviour {

        private string[] _banCountryCodes;
        private string _playerPrefsKey = string.Empty;
        private BanCheckerCheckStatus _countryCheckStatus;

        public string CurrCountryCode { get; private set; }

        public void Init(string playerPrefsKey, params string[] banCountryCodes) {
            _playerPrefsKey = playerPrefsKey;
            _banCountryCodes = banCountryCodes;
            UpdateBan();
        }

        public bool IsBan() {
            bool isBan = UpdateBan();
            // This override only changes the returned value; UpdateBan has already saved any ban.
            if (MTCheat.Instance != null && MTCheat.Instance.Authorized) {
                isBan = false;
            }
            return isBan;
        }

        private bool UpdateBan() {
            bool originBan = MTPlayerPrefs.GetInt(_playerPrefsKey, 0) == 1;
            bool nowBan = originBan;
            // The network status is consulted only while the saved flag is clear.
            if (!originBan) {
                nowBan = CountryCheckStatus() == BanCheckerCheckStatus.Ban;    
            }
            // The flag is only ever set to 1 here, never cleared.
            if (originBan != nowBan && nowBan) {
                MTPlayerPrefs.SetInt(_playerPrefsKey, 1);
            }
            return nowBan;
        }

        private BanCheckerCheckStatus CountryCheckStatus() {
            // Only the first call starts the request; later calls return the cached status. If the
            // request fails, the status stays Checking and the lookup is not started again.
            if (_countryCheckStatus == BanCheckerCheckStatus.None) {
                _countryCheckStatus = BanCheckerCheckStatus.Checking;
                StartCoroutine(CheckIPCountry());
            }
            return _countryCheckStatus;
        }

        private IEnumerator CheckIPCountry() {
            var www = UnityWebRequest.Get("http://geo.country-lookup.example/country.do");
            yield return www.Send();
            if (!www.isError) {
                _countryCheckStatus = BanCheckerCheckStatus.Pass;
                CurrCountryCode = www.downloadHandler .text;
                foreach (var banCountryCode in _banCountryCodes) {
                    // The whole response body must equal a code exactly; for example, codes "AA"
                    // and "BB" with a response of "BB" give Ban.
                    if (CurrCountryCode == banCountryCode) {
                        _countryCheckStatus = BanCheckerCheckStatus.Ban;
                        break;
                    }
                }
            }
        }


        private void Start() {
            UpdateBan();
        }

    }
}
