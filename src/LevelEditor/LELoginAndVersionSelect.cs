/*
 * Overlay that shows either a login form or a version picker by toggling its two child panels.
 * ShowLogin prefills the remembered user name and, with autoLogin, skips the form; the Login
 * button runs the controller's login coroutine and handles its callback. Each successful login
 * goes through OnLoginSuccessfully, which on a later frame passes user and version to the
 * controller and hides the overlay. ShowVersionSelect rebuilds the dropdown, and the Select button
 * parses the chosen option and passes it to the controller.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace LevelEditor
{
    public class LELoginAndVersionSelect : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy.
        /// </summary>
        private static LELoginAndVersionSelect _current = null;

        public GameObject loginPanel;
        public GameObject versionSelectPanel;

        public InputField inputUsername;
        public InputField inputPassword;
        public Dropdown dropdownVersion;

        /// <summary>
        /// Name accepted by the last successful login; ShowVersionSelect falls back to the model's
        /// username while it is null.
        /// </summary>
        private string _loginedUsername;
        private int _selectedVersion;

        public static LELoginAndVersionSelect current { get { return _current; } }

        private void Awake()
        {
            _current = this;
            this.Hide();
        }

        private void OnDestroy()
        {
            _current = null;
        }

        /// <summary>
        /// With autoLogin false the remembered name is only prefilled and the form stays up.
        /// </summary>
        public void ShowLogin(bool autoLogin = true)
        {
            this.gameObject.SetActive(true);
            this.transform.SetAsLastSibling();

            this.loginPanel.SetActive(true);
            this.versionSelectPanel.SetActive(false);

            string username = LevelEditorController.model.lastUsername;
            if (!string.IsNullOrEmpty(username))
            {
                this.inputUsername.text = username;
                if (autoLogin)
                {
                    this.OnLoginSuccessfully(username);
                }
            }
        }

        public void ShowVersionSelect()
        {
            this.gameObject.SetActive(true);
            this.transform.SetAsLastSibling();

            this.loginPanel.SetActive(false);
            this.versionSelectPanel.SetActive(true);

            if (this._loginedUsername == null)
            {
                this._loginedUsername = LevelEditorController.model.username;
            }

            // The model's version is the starting choice; UpdateDropdownVersion falls back further
            // when it is not positive.
            this._selectedVersion = LevelEditorController.model.version;

            this.UpdateDropdownVersion();
            // An empty dropdown triggers the refresh handler.
            if (this.dropdownVersion.options.Count == 0)
            {
                this.OnButtonRefreshClick();
            }
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
            this.transform.SetAsFirstSibling();
        }

        public void OnButtonCloseClick()
        {
            LevelEditorController.current.GotoMap();
        }

        public void OnButtonLoginClick()
        {
            string username = this.inputUsername.text;
            string password = this.inputPassword.text;
            // Empty fields return without any message.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                return;
            }
            base.StartCoroutine(LevelEditorController.cs.Login(username, password, (bool succ, string user, string error) =>
            {
                if (succ)
                {
                    // The name reported by the login callback is used, not the typed one.
                    this.OnLoginSuccessfully(user);
                }
                else
                {
                    string tips = "Login Failed!";
                    if (!string.IsNullOrEmpty(error))
                    {
                        tips += ("\n" + error);
                    }
                    LEAlertPanel.current.Show(tips, 4, null, 3);
                }
            }));
        }

        public void OnButtonRefreshClick()
        {
        }

        public void OnButtonSelectClick()
        {
            // Without options there is nothing to parse, so an alert is shown instead.
            if (this.dropdownVersion.options.Count == 0)
            {
                LEAlertPanel.current.Show("Please select a version!", 4, null, 2);
                return;
            }
            // Option texts are version numbers, so the text parses back to the version.
            this._selectedVersion = int.Parse(this.dropdownVersion.options[this.dropdownVersion.value].text);

            LevelEditorController.current.SetCurrentVersion(this._selectedVersion);

            this.Hide();
        }

        private void OnLoginSuccessfully(string username)
        {
            this._loginedUsername = username;
            base.StartCoroutine(DelayStartEdit());
        }

        private IEnumerator DelayStartEdit()
        {
            // Waiting zero seconds still resumes on a later frame, so the controller calls run
            // after the current call (ShowLogin, for auto login) has returned.
            yield return new WaitForSeconds(0);

            LevelEditorController.current.SetCurrentUser(this._loginedUsername);
            LevelEditorController.current.SetCurrentVersion(LevelEditorController.model.version);

            this.Hide();
        }

        private void UpdateDropdownVersion()
        {
            // Fallback order: the current choice, then the model's version, then its last version.
            if (this._selectedVersion <= 0)
            {
                this._selectedVersion = LevelEditorController.model.version;
                if (this._selectedVersion <= 0)
                {
                    this._selectedVersion = LevelEditorController.model.lastVersion;
                }
            }

            int[] arrVersions = new int[0];
            int count = arrVersions.Length;
            var optionDatas = new System.Collections.Generic.List<Dropdown.OptionData>(count);
            int select = -1;
            for (int i = 0; i < count; i++)
            {
                int version = arrVersions[i];
                if (version <= 0)
                {
                    continue;
                }
                // select is an index into optionDatas, so skipped non-positive versions do not
                // shift it; if no option matches, the first is chosen.
                if (select == -1)
                {
                    if (version == this._selectedVersion)
                    {
                        select = optionDatas.Count;
                    }
                }
                optionDatas.Add(new Dropdown.OptionData(version.ToString()));
            }

            this.dropdownVersion.ClearOptions();
            this.dropdownVersion.AddOptions(optionDatas);
            this.dropdownVersion.value = (select != -1) ? select : 0;
            this.dropdownVersion.RefreshShownValue();
        }
    }
}
