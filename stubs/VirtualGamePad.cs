// Stand-in for an Xbox 360 controller: a virtual game controller attached inside this process to
// the SDL2 library that MonoGame loaded, which MonoGame's GamePad then reports as a connected pad.
// Plug it in after the Game is created, since that starts SDL.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;

namespace Johnnys_Skydiving_Lessons
{
    public class VirtualGamePad
    {
        // SDL_GameControllerButton numbers
        public const int A = 0, B = 1, Back = 4, Start = 6, LB = 9;
        int Device_Index;
        IntPtr Joystick;

        static VirtualGamePad()
        {
            NativeLibrary.SetDllImportResolver(typeof(VirtualGamePad).Assembly, (name, assembly, path) => (IntPtr)typeof(Game).Assembly.GetType("Sdl").GetField("NativeLibrary").GetValue(null));
        }

        [DllImport("SDL2")]
        static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport("SDL2")]
        static extern int SDL_JoystickDetachVirtual(int device_index);
        [DllImport("SDL2")]
        static extern IntPtr SDL_JoystickOpen(int device_index);
        [DllImport("SDL2")]
        static extern void SDL_JoystickClose(IntPtr joystick);
        [DllImport("SDL2")]
        static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport("SDL2")]
        static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        public void Plug()
        {
            Device_Index = SDL_JoystickAttachVirtual(1, 6, 21, 0);
            Joystick = SDL_JoystickOpen(Device_Index);
        }

        public void Unplug()
        {
            SDL_JoystickClose(Joystick);
            SDL_JoystickDetachVirtual(Device_Index);
        }

        public void Set_Button(int button, bool down)
        {
            SDL_JoystickSetVirtualButton(Joystick, button, (byte)(down ? 1 : 0));
        }

        public void Set_Stick_X(float x)
        {
            SDL_JoystickSetVirtualAxis(Joystick, 0, (short)(MathHelper.Clamp(x, -1, 1) * 32767));
        }
    }
}
