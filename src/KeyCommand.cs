/*
 * Reads one logical input from a keyboard key and an optional pad input. The first character of
 * padKey picks the kind of pad input. '+', '-' or '=' mark an axis, read through InputManager
 * after that character is stripped; anything else is a Unity button name. Axis down and up events
 * are found by comparing the new reading with lastTrigger, and BeginTriggerRead makes every read
 * within one frame compare against the previous frame's value. Thresholds sit 0.2 beyond a
 * baseline from initialNumber.
 */
using System;
using UnityEngine;


[System.Serializable]
public class KeyCommand
{
    public string name;

    public KeyCode primaryKey;
    public string padKey = string.Empty;

    public float initialWin;
    public float initialOsx;
    public float initialLinux;

    private float lastTrigger;
    private float previousTrigger;
    private int lastReadFrame = -1;

    public bool GetKey()
    {
        return GetKey(PressStyle.ANY);
    }

    public bool GetKeyDown()
    {
        return GetKey(PressStyle.DOWN);
    }

    public bool GetKeyUp()
    {
        return GetKey(PressStyle.UP);
    }

    public bool GetKeyWithoutPad(PressStyle pressStyle)
    {
        // Keyboard only; the pad input is not read.
        if (pressStyle == PressStyle.ANY)
            return Input.GetKey(primaryKey);
        else if (pressStyle == PressStyle.DOWN)
            return Input.GetKeyDown(primaryKey);
        else
            return Input.GetKeyUp(primaryKey);
    }

    public bool GetKey(PressStyle pressStyle)
    {
        if (pressStyle == PressStyle.ANY)
            return Input.GetKey(primaryKey) || GetPadKey(padKey);
        else if (pressStyle == PressStyle.DOWN)
            return Input.GetKeyDown(primaryKey) || GetPadKeyDown(padKey);
        else
            return Input.GetKeyUp(primaryKey) || GetPadKeyUp(padKey);
    }

    public bool GetPadKey(PressStyle pressStyle)
    {
        if (pressStyle == PressStyle.ANY)
            return GetPadKey(padKey);
        else if (pressStyle == PressStyle.DOWN)
            return GetPadKeyDown(padKey);
        else
            return GetPadKeyUp(padKey);
    }

    #region internalMethods

    private string GetPrefix()
    {
        return string.Empty;
    }

    //method for axis with single direciton
    private float GetPadAxis()
    {
        return InputManager.GetAxisRaw(padKey.Substring(1));
    }

    //prefixes which indicates the kind of direction to check
    private int AxisType(char axisDir)
    {
        switch (axisDir)
        {
            case '=':  //same as nothing, so it's bidirectional
                return 0;
            case '+':
                return 1;
            case '-':
                return 2;
            default: //it's not an axis, but a button
                return -1;
        }
    }

    private bool GetPadKey(string keyName)
    {
        if (string.IsNullOrEmpty(keyName))
            return false;

        int type = AxisType(keyName[0]);
        if (type == 1 || type == 0)
        {
            // '+' axes need a reading above 0.2; '=' axes may use the -1 baseline from
            // initialNumber, giving a threshold of -0.8.
            return GetPadAxis() > initialNumber(type == 0) + 0.2f && GetPadAxis() != initialNumber(type == 0);
        }
        else if (type == 2)
        {
            // '-' axes need a reading below -0.2.
            return GetPadAxis() < initialNumber(false) - 0.2f && GetPadAxis() != 0;
        }
        else
            return Input.GetButton(keyName);
    }

    public float PadAxis(string padKey)
    {
        if (string.IsNullOrEmpty(padKey))
            return 0;

        // Returns the reading clipped at the baseline: for '+X', a reading of -0.4 gives 0 and 0.7
        // gives 0.7. An unknown prefix gives 0. The parameter shadows the padKey field.
        bool setToZero = padKey[0] == '=';
        if (padKey[0] == '+' || setToZero)
        {
            return InputManager.GetAxisRaw(GetPrefix() + padKey.Substring(1)) > initialNumber(setToZero) ? InputManager.GetAxisRaw(GetPrefix() + padKey.Substring(1)) : initialNumber(setToZero);
        }
        else if (padKey[0] == '-')
            return InputManager.GetAxisRaw(GetPrefix() + padKey.Substring(1)) < initialNumber(setToZero) ? InputManager.GetAxisRaw(GetPrefix() + padKey.Substring(1)) : initialNumber(setToZero);
        return 0;
    }

    private bool GetPadKeyDown(string keyName)
    {
        if (string.IsNullOrEmpty(keyName))
            return false;

        int type = AxisType(keyName[0]);
        if (type == 1 || type == 0)
        {
            // Down fires only on the crossing from below to above the threshold. lastTrigger holds
            // the previous frame's reading, shared by the down and up checks within a frame.
            BeginTriggerRead();
            bool lastValue = lastTrigger < initialNumber(type == 0) + 0.2f;
            lastTrigger = GetPadAxis();
            // Example on a '+' axis: previous 0.1 and now 0.6 returns true; on the next frame the
            // previous value is 0.6, so it returns false.
            return lastTrigger > initialNumber(type == 0) + 0.2f && lastValue;
        }
        else if (type == 2)
        {
            BeginTriggerRead();
            // The mirror case for '-' axes: the reading was above -0.2 and is now below it.
            bool lastValue = lastTrigger > initialNumber(false) - 0.2f;
            lastTrigger = GetPadAxis();
            return lastTrigger < initialNumber(false) - 0.2f && lastValue;
        }
        else
            return Input.GetButtonDown(keyName);
    }

    private bool GetPadKeyUp(string keyName)
    {
        if (string.IsNullOrEmpty(keyName))
            return false;

        int type = AxisType(keyName[0]);
        if (type == 1 || type == 0)
        {
            BeginTriggerRead();
            // Up is the reverse crossing: previously above the threshold, now below it.
            bool lastValue = lastTrigger > initialNumber(type == 0) + 0.2f;
            lastTrigger = GetPadAxis();
            return lastTrigger < initialNumber(type == 0) + 0.2f && lastValue;
        }
        else if (type == 2)
        {
            BeginTriggerRead();
            bool lastValue = lastTrigger < initialNumber(false) - 0.2f;
            lastTrigger = GetPadAxis();
            return lastTrigger > initialNumber(false) - 0.2f && lastValue;
        }
        else
            return Input.GetButtonUp(keyName);
    }

    private void BeginTriggerRead()
    {
        // A later read in the same frame restores the value saved by the first read, so GetKeyDown
        // and GetKeyUp in one frame both compare with the previous frame. lastReadFrame starts at
        // -1, so the first call always saves.
        if (lastReadFrame == Time.frameCount)
            lastTrigger = previousTrigger;
        else
        {
            lastReadFrame = Time.frameCount;
            previousTrigger = lastTrigger;
        }
    }

    private float initialNumber(bool startsNegative)
    {
        // The baseline is -1 only for '=' axes once lastTrigger is non-zero. Callers evaluate it
        // again after updating lastTrigger: a '=' axis going from 0 to 0.5 tests lastValue against
        // 0.2, then tests 0.5 against -0.8.
        if(startsNegative && lastTrigger != 0)
            return -1;
        else
            return 0;
    }
    #endregion

}
