// Stand-in for the Rewired input plug-in (Rewired): players, their actions and joysticks.
// Not Rewired's code: written from what the game's scripts call. No device is read: the host sets each
// player's axis and button values between frames, and reads back what the joysticks were told to rumble.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired {

    public static class ReInput {
        public static PlayerHelper players = new PlayerHelper();

        public class PlayerHelper {
            readonly Dictionary<int, Player> all = new Dictionary<int, Player>();

            public Player GetPlayer (int _index) {
                if (!all.ContainsKey(_index))
                    all[_index] = new Player();
                return all[_index];
            }
        }
    }

    public class Player {
        public readonly ControllerHelper controllers = new ControllerHelper();
        readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>();
        readonly Dictionary<string, float> lastPress = new Dictionary<string, float>();
        readonly Dictionary<string, int> doublePressFrame = new Dictionary<string, int>();

        public float GetAxis (string _action) {
            return axes.GetValueOrDefault(_action);
        }

        public bool GetButton (string _action) {
            return buttons.GetValueOrDefault(_action);
        }

        /// <summary>
        /// True in the frame of the second of two press-downs within 0.3 s.
        /// </summary>
        public bool GetButtonDoublePressDown (string _action) {
            return doublePressFrame.TryGetValue(_action, out int _frame) && _frame == Time.frameCount;
        }

        public void SetAxis (string _action, float _value) {
            axes[_action] = _value;
        }

        /// <summary>
        /// For the host, between frames: the value holds from the next frame on.
        /// </summary>
        public void SetButton (string _action, bool _down) {
            if (_down && !GetButton(_action)) {
                if (lastPress.TryGetValue(_action, out float _last) && Time.time - _last <= 0.3f)
                    doublePressFrame[_action] = Time.frameCount + 1;
                lastPress[_action] = Time.time;
            }
            buttons[_action] = _down;
        }

        public class ControllerHelper {
            public readonly List<Joystick> Joysticks = new List<Joystick>();
        }
    }

    public class Joystick {
        public bool supportsVibration;
        public float leftMotor { get; private set; }
        public float rightMotor { get; private set; }

        public void SetVibration (float _leftMotorValue, float _rightMotorValue) {
            leftMotor = _leftMotorValue;
            rightMotor = _rightMotorValue;
        }
    }
}
