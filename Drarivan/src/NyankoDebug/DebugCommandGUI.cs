/*
 * Shows a debug console on an IMGUI overlay scaled to a 480-unit-tall virtual screen: a header
 * with the user id and uptime, a command list filtered by the first typed word, and an input line
 * with an OK button. Update toggles the panel on Return or a long three-finger touch and, once the
 * input ends in a newline, runs each ;-separated command through DebugCommand. A string result
 * switches OnGUI to a result view until Back is pressed; otherwise the panel closes after running.
 */
using System;
using System.Linq;
using UnityEngine;
using NyankoDebug;

namespace NyankoDebug {
	public class DebugCommandGUI : MonoBehaviour {
		const float okButtonWidth = 100f;
		const float headerHeight = 40f;
		const float textAreaHeight = 30f;
		const float xMargin = 40f;
		const float yMargin = 60f;
		const float yMarginAboveFooter = 10f;
		const float touchThresholdTime = 0.5f;

		public GUISkin skin;
        
        string _inputString = string.Empty;
        bool _guiOpen = false;
        string _controlNameToFocus = null;
        Vector2 _scrollPos = Vector2.zero;
		string _outputString = null;

		public bool IsGUIOpen {
			get { return _guiOpen; }
		}

		public void Open() {
			_guiOpen = true;
			_controlNameToFocus = "command_field";
		}

        public void Close() {
            _guiOpen = false;
        }

		protected float virtualHeight { 
			get { return 480f; }
		}

		protected float virtualWidth {
			// Width that keeps the screen's aspect ratio at the 480 virtual height; e.g. a
			// 1920x1080 screen gives 1920 / 2.25 ≈ 853.3.
			get { return (Screen.width / (Screen.height / virtualHeight)); }
		}


        void OnGUI() {
			if (!_guiOpen) {
				return;
			}

			if (GUI.skin != skin) {
				GUI.skin = skin;
			}
			float ratio = Screen.height / virtualHeight;
			// halfVirtualWidth holds the virtual height and halfVirtualHeight the virtual width;
			// at 480 by 853.3 the box is 773.3 wide and 480 - 30 - 120 - 10 = 320 tall.
			float halfVirtualWidth = virtualHeight;
			float halfVirtualHeight = virtualWidth;
			GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, Vector3.one * ratio);
			Rect resultAreaRect
			= new Rect (xMargin, yMargin,
				halfVirtualHeight - (80f), halfVirtualWidth - textAreaHeight - 120f - yMarginAboveFooter);

			// Result mode replaces the whole panel; Back clears _outputString so the command list
			// returns on the next pass.
			if (_outputString != null) {
				GUI.Box (resultAreaRect, "Result");
				resultAreaRect.y += 40f;
				resultAreaRect.height -= 40f;
				GUILayout.BeginArea (resultAreaRect);

				if (GUILayout.Button ("Back", GUILayout.Width (okButtonWidth))) {
					_outputString = null;
					return;
				}

				_scrollPos = GUILayout.BeginScrollView (_scrollPos);
				GUILayout.Label (_outputString);
				GUILayout.EndScrollView ();

				GUILayout.EndArea ();
				return;
			}

			GUI.Box (resultAreaRect, "Debug Commands");
            resultAreaRect.y += 40f;
            resultAreaRect.height -= 40f;
            GUILayout.BeginArea(resultAreaRect);

			GUILayout.BeginHorizontal ();

			// Each header label is wrapped so an exception while building it drops only that label
			// and the rest of the panel still draws.
			try {
				var id = PlayerController.GetUserId();
				var userIdText = "ユーザーID : " + id;
				GUILayout.Label (userIdText);
			}
			catch (Exception) {}
			try {
				// E.g. 3725.5 seconds prints as 01:02:05.5000000.
				var txt = "起動時間 : " + TimeSpan.FromSeconds (Time.realtimeSinceStartup);
				GUILayout.Label (txt);
			}
			catch (Exception) {}
			GUILayout.EndHorizontal ();


            _scrollPos = GUILayout.BeginScrollView(_scrollPos);

            var commandNames = DebugCommand.GetCommands();
            if (_inputString != string.Empty) {
                // Filters by the text before the first space, matching a command name or any of
                // its aliases by prefix, so typing arguments keeps the list narrowed to that
                // command.
                string firstWord = _inputString.Split(' ')[0];
                commandNames = commandNames.Where(c => {
                    return c.StartsWith(firstWord) || DebugCommand.GetAliases(c).Any(a => a.StartsWith(firstWord));
                });
            }
            foreach (var command in commandNames) {
                GUILayout.BeginHorizontal();
				// The + button copies the command name into the input without running it.
				if (GUILayout.Button("+", GUILayout.Width(textAreaHeight), GUILayout.Height(textAreaHeight))) {
                    _inputString = command;
                }
                string commandString = DebugCommand.GetCommandString(command);
                GUILayout.Label(commandString);
                GUILayout.EndHorizontal();
            }

            GUILayout.EndScrollView();
            GUILayout.EndArea();

            // The input row sits at y = 480 - 30 - 60 = 390 in virtual units, below the command
            // box.
            GUILayout.BeginArea(new Rect(xMargin, halfVirtualWidth - textAreaHeight - yMargin, halfVirtualHeight - xMargin, textAreaHeight));
            GUILayout.BeginHorizontal();

            GUI.SetNextControlName("command_field");
			_inputString = GUILayout.TextArea(_inputString, GUILayout.Width(halfVirtualHeight - okButtonWidth - xMargin*2 - 5), GUILayout.MinHeight(textAreaHeight));
            // A field holding only a newline is reset here, so an empty submit never reaches the
            // run check in Update.
            if (_inputString == "\n") {
                _inputString = string.Empty;
            }

			// Appending a newline is the submit signal that Update picks up on its next run.
			if (GUILayout.Button("OK", GUILayout.Width(okButtonWidth), GUILayout.MinHeight(textAreaHeight))) {
                _inputString += System.Environment.NewLine;
            }

            GUILayout.EndHorizontal();
            GUILayout.EndArea();

            // Focus is requested once after Open, and only after the field has been named in this
            // pass.
            if (_controlNameToFocus != null) {
                GUI.FocusControl(_controlNameToFocus);
                _controlNameToFocus = null;
            }
        }

        void Update() {
			if (IsToggleWindow()) {
				if (_guiOpen) {
					Close();
				} else {
					Open();
				}
			}


            if (_inputString.EndsWith("\n")) {
                // Commands split on ';' and then on whitespace; the first token is the command and
                // the rest are its string arguments, e.g. "foo 1 2; bar" runs foo with {"1", "2"}
                // and then bar with none.
                string[] commands = _inputString.Split(';');
                foreach (string command in commands) {
                    string[] tokens = command.Split().Select(s => s.Trim()).Where(s => s != string.Empty).ToArray();
                    if (tokens.Any()) {
                        string cmd = tokens.First();
                        string[] args = new string[tokens.Length - 1];
                        Array.Copy(tokens, 1, args, 0, args.Length);
                        // A failing command is logged and the remaining ones still run; only
                        // string results are kept, and a later one overwrites an earlier one.
                        try {
                            object result = DebugCommand.RunCommand(cmd, args);
						if (result is string) {
							_outputString = result as string;
						}
                        }
                        catch(Exception ex) {
                            Debug.LogError(string.Format("Debug command `{0}' failed: {1}", cmd, ex));
                        }
                    }
                }
                _inputString = string.Empty;

				// The panel stays open only to show a result.
				if (_outputString == null)
                	Close();
            }
        }


		bool IsToggleWindow() {
			bool onTripleTouch = false;
			// Counts how long three or more touches are held; after more than 2 s (0.5 x 4) it
			// fires once and parks touchTime at float.MinValue, so it cannot fire again until the
			// touches drop below three and reset it to 0.
			if (Input.touchCount >= 3) {
				touchTime += Time.deltaTime;
				if (touchTime > touchThresholdTime * 4) {
					onTripleTouch = true;
					touchTime = float.MinValue;
				}
			} else {
				touchTime = 0.0f;
			}
			return Input.GetKeyDown(KeyCode.Return) || onTripleTouch;
		}
		/// <summary>
		/// Hold time carried across frames for IsToggleWindow.
		/// </summary>
		float touchTime;
    }
}
