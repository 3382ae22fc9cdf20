// Stand-in for InputSimulator of WindowsInput: the keyboard strokes the host's HomeActionService
// sends, as real key input through user32's SendInput. It only runs on Windows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using WindowsInput.Native;

namespace WindowsInput
{
    public interface IInputSimulator
    {
        IKeyboardSimulator Keyboard { get; }
    }

    public interface IKeyboardSimulator
    {
        IKeyboardSimulator ModifiedKeyStroke(VirtualKeyCode modifierKeyCode, VirtualKeyCode keyCode);
        IKeyboardSimulator ModifiedKeyStroke(IEnumerable<VirtualKeyCode> modifierKeyCodes, VirtualKeyCode keyCode);
    }

    public class InputSimulator : IInputSimulator
    {
        public IKeyboardSimulator Keyboard { get; } = new KeyboardSimulator();
    }

    public class KeyboardSimulator : IKeyboardSimulator
    {
        private const uint InputKeyboard = 1;
        private const uint KeyEventExtendedKey = 0x0001;
        private const uint KeyEventKeyUp = 0x0002;

        public IKeyboardSimulator ModifiedKeyStroke(VirtualKeyCode modifierKeyCode, VirtualKeyCode keyCode)
        {
            return ModifiedKeyStroke(new[] { modifierKeyCode }, keyCode);
        }

        /// <summary>
        /// Presses the modifiers in order, strokes the key and releases the modifiers in reverse,
        /// all in one SendInput call so no user input lands between them.
        /// </summary>
        public IKeyboardSimulator ModifiedKeyStroke(IEnumerable<VirtualKeyCode> modifierKeyCodes, VirtualKeyCode keyCode)
        {
            var modifiers = modifierKeyCodes.ToList();
            var inputs = modifiers.Select(x => KeyInput(x, false))
                .Append(KeyInput(keyCode, false))
                .Append(KeyInput(keyCode, true))
                .Concat(Enumerable.Reverse(modifiers).Select(x => KeyInput(x, true)))
                .ToArray();

            SendInput((uint)inputs.Length, inputs, Marshal.SizeOf<Input>());
            return this;
        }

        private static Input KeyInput(VirtualKeyCode keyCode, bool isKeyUp)
        {
            // The Windows keys are extended keys; without the flag they arrive as other scan codes.
            var flags = keyCode == VirtualKeyCode.LWIN ? KeyEventExtendedKey : 0;
            return new Input
            {
                Type = InputKeyboard,
                Data = new InputData
                {
                    Keyboard = new KeyboardInput
                    {
                        VirtualKey = (ushort)keyCode,
                        Flags = isKeyUp ? flags | KeyEventKeyUp : flags
                    }
                }
            };
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint SendInput(uint nInputs, Input[] pInputs, int cbSize);

        [StructLayout(LayoutKind.Sequential)]
        private struct Input
        {
            public uint Type;
            public InputData Data;
        }

        /// <summary>
        /// The mouse member is only there to give the union its full size, which SendInput checks.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct InputData
        {
            [FieldOffset(0)]
            public MouseInput Mouse;
            [FieldOffset(0)]
            public KeyboardInput Keyboard;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MouseInput
        {
            public int X;
            public int Y;
            public uint MouseData;
            public uint Flags;
            public uint Time;
            public IntPtr ExtraInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct KeyboardInput
        {
            public ushort VirtualKey;
            public ushort ScanCode;
            public uint Flags;
            public uint Time;
            public IntPtr ExtraInfo;
        }
    }
}
