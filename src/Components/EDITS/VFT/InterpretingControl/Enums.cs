/*
 * Declares the value sets the interpreting control uses for its overall state, participant roles,
 * on-screen controls and commands.
 */
using System;

namespace InterpretingControl
{
    public enum MainState
    {
        Enabled, Disabled, Paused
    }
    [Serializable]
    public enum Role
    {
        None, Observer, Delegate, Interpreter
    }
    public enum ControlType
    {
        None,
        ButtonInterpreterPrev,
        ButtonInterpreterNext,
        BackgroundInterpreter,
        ImageOnAir,
        ButtonSpeak,
        Preset0,
        Preset1,
        Preset2,
        Preset3,
        ButtonRecord,
        ButtonMute
    }

    public enum CommandType
    {
        /// <summary>
        /// None is the zero value, so it is the default for unassigned fields.
        /// </summary>
        None,
        Disable,
        Enable,
        Pause
    }
}
