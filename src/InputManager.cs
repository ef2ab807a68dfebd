using UnityEngine;
 
/// <summary>
/// Control de entrada en el juego (como botones)
/// El objetivo es solucionar los problemas con el trigger y el axis del mando
/// </summary>
public class InputManager : MonoBehaviour
{	
	private const float 	axisDeadZone = 0.19f;
	
	/// <summary>
	/// Comprueba si se ha pulsado cualquier tecla excepto cancelar
	/// </summary>
	/// <returns><c>true</c> si se ha pulsado una tecla.</returns>
	public bool PadAnyPressed() {
		// Polls the buttons named "0" to "19". Each one must be defined in the Input settings, or
		// Unity throws.
		for (int i = 0 ; i < 20 ; i++) {
			if (PadInput("" + i, PressStyle.DOWN)) {
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Consulta si se esta pulsando cancelar (X/A/Escape) 
	/// </summary>
	/// <returns><c>true</c> Cancelar pulsado</returns>
	public static bool CancelPadPressed()
	{
		// Cancel is button "1" or Start (button "7").
		bool keyPressed = PadInput("1", PressStyle.DOWN);
		return keyPressed || PadStartPressed();
	}

	public static float GetAxisRaw(string axis) {
		return Input.GetAxisRaw(axis);
	}

	// Elimina el exceso de axix cuando no se mueve el stick
	private static float AxisDeadZone(float value)
	{
		// Readings within ±0.19 count as zero.
		return (Mathf.Abs (value) > axisDeadZone ) ? value : 0;
	}

	/// <summary>
	/// Consulta la posicion del axis para saber donde esta apuntado
	/// </summary>
	public static float GetAxis(string axis)
	{
		float result = GetAxisRaw(axis);
		
		// Collapses the axis to -1, 0 or 1 with a 0.4 threshold; for example 0.3 gives 0 and 0.5
		// gives 1.
		if (result > 0.4f) 
		{
			return 1.0f;
		} else if (result < -0.4f)
		{
			return -1.0f;
		}

		return 0.0f;
	}
	
	/// <summary>
	/// Consulta si se esta pulsando Y en xbox360 controller
	/// </summary>
	public static bool PadYButtonPressed()
	{
		bool keyPressed = PadInput("3", PressStyle.DOWN);
		return keyPressed;
	}

	/// <summary>
	/// Comprueba si se ha pulsado ok en algun mando
	/// </summary>
	public static bool OkPadPressed()
	{
		// Ok accepts either button "2" or button "0".
		bool keyPressed = PadInput("2", PressStyle.DOWN) || PadInput("0", PressStyle.DOWN);
		return keyPressed;
	}
	
	/// <summary>
	/// Consulta si se esta pulsando A en xbox360 controller
	/// </summary>
	public static bool PadAPressed()
	{
		bool keyPressed = PadInput("0", PressStyle.DOWN);
		return keyPressed;
	}
	
	/// <summary>
	/// Comprueba que se haya levantado el botón Ok en algún mando comprobado
	/// </summary>
	public static bool OkPadReleased()
	{
		bool keyPressed = PadInput("2", PressStyle.UP) || PadInput("0", PressStyle.UP);
		return keyPressed;
	}
	
	/// <summary>
	/// Consulta si se esta pulsando start (start/intro/return)
	/// </summary>
	public static bool PadStartPressed()
	{
		return PadStartPressed(PressStyle.DOWN);
	}
	
	/// <summary>
	/// Consulta si se esta pulsando start (start/intro/return)
	/// </summary>
	public static bool PadStartAnyPressed()
	{
		return PadStartPressed(PressStyle.ANY);
	}
	
	
	/// <summary>
	/// Consulta si se esta pulsando start (start/intro/return)
	/// </summary>
	/// <returns><c>true</c> if intro pressed</returns>
	public static bool PadStartPressed(PressStyle pressStyle)
	{
		bool keyPressed = PadInput("7", pressStyle);
		
		return keyPressed;
	}
	
	/// <summary>
	/// Consulta el axis de la parte derecha del mando en xbox360 controller
	/// </summary>
	/// <returns>Valor del axis</returns>
	public static float GetRStickXAxis()
	{
		float keyPressed = 0;
		
		// Si tiene valor 0 no es el axis correcto
		if (keyPressed == 0) {
			// This is the raw value, with no dead zone applied.
			keyPressed = Input.GetAxisRaw ("Axis4");
		}
			
		return keyPressed;
	}
	
	/// <summary>
	/// Consulta el axis de la parte derecha del mando en xbox360 controller
	/// </summary>
	/// <returns>Valor del axis</returns>
	public static float GetRStickYAxis()
	{
		float keyPressed = 0;
		
		// Si tiene valor 0 no es el axis correcto
		if (keyPressed == 0) {
			keyPressed = Input.GetAxisRaw ("Axis5");
		}
			
		return keyPressed;
	}
	
	/// <summary>
	/// Consulta si se esta pulsando la tecla R1 en algun mando
	/// </summary>
	public static bool PadR1Pressed()
	{
		bool keyPressed = PadInput("5", PressStyle.DOWN);
		return keyPressed;
	}
	
	/// <summary>
	/// Resting value of the trigger axis. It is -1 only for "="-prefixed axes once a non-zero
	/// reading has been stored, otherwise 0.
	/// </summary>
	private static float initialNumber(bool startsNegative, ref float lastTigger) {
		if (startsNegative && lastTigger != 0.0f)
			return -1.0f;
		return 0.0f;
	}	
	/// <summary>
	/// The last raw readings are static and shared by every caller. Poll the DOWN or UP check once
	/// per frame per trigger, or a second call in the same frame misses the edge.
	/// </summary>
	static float lastTriggerL= 0;
	static float lastTriggerR= 0;
	
	/// <summary>
	/// Consulta si se esta pulsando el trigger R (down = true) en xbox360 controller
	/// </summary>
	/// <returns><c>true</c> if se pulsa el trigger o axis</returns>
	public static bool PadRTriggerPressed()
	{
		return PadRTriggerPressed(PressStyle.DOWN);
	}

	/// <summary>
	/// Consulta si se esta pulsando el trigger o axis del mando (right)
	/// </summary>
	/// <returns><c>true</c> if se pulsa el trigger o axis</returns>
	public static bool PadRTriggerPressed(PressStyle pressStyle)
	{
		// The right trigger is the negative side of Axis3, and the left trigger is the positive
		// side.
		string axisName = "-Axis3";
		return PadTrigger(axisName, pressStyle, ref lastTriggerR);
	}
	
	/// <summary>
	/// Consulta si se esta pulsando el trigger L (down = true) en xbox360 controller
	/// </summary>
	/// <returns><c>true</c> if se pulsa el trigger o axis</returns>
	public static bool PadLTriggerPressed()
	{
		return PadLTriggerPressed(PressStyle.DOWN);
	}

	/// <summary>
	/// Consulta si se esta pulsando el trigger o axis del mando (left)
	/// </summary>
	/// <returns><c>true</c> if se pulsa el trigger o axis</returns>
	public static bool PadLTriggerPressed(PressStyle pressStyle)
	{
		string axisName = "+Axis3";
		return PadTrigger(axisName, pressStyle, ref lastTriggerL);
	}
	
	/// <summary>
	/// Consulta si se esta pulsando la tecla L1 en algun mando
	/// </summary>
	public static bool PadL1Pressed()
	{
		bool keyPressed = PadInput("4", PressStyle.DOWN);
		return keyPressed;
	}

	/// <summary>
	/// Consulta si se han pulsado el boton del mando
	/// </summary>
	public static bool PadInput(string name, PressStyle pressStyle) 
	{
		// Any other style, including ANY, means held.
		switch (pressStyle) {
		case PressStyle.DOWN:
			return Input.GetButtonDown(name);
		case PressStyle.UP:
			return Input.GetButtonUp(name);
		default:
			return Input.GetButton(name);
		}
	}
	
	/// <summary>
	/// Consulta si se esta pulsando el trigger especificado
	/// </summary>
	/// <returns><c>true</c> if se pulsaron los triggers especificado</returns>
	public static bool PadTrigger(string axisName, PressStyle pressStyle, ref float lastTrigger)
	{
		// The first character is the direction ("+", "-" or "=" for an axis resting at -1) and the
		// rest is the axis name. A press means moving 0.2 past the resting value.
		if (pressStyle == PressStyle.DOWN) {
			float axis = Input.GetAxisRaw(axisName.Substring(1));
			bool startsNeg = axisName.StartsWith("=");
			if (axisName.StartsWith("+") || startsNeg) {
				// DOWN fires only on the frame the value crosses the threshold. For example, last
				// 0.1 and now 0.5 gives true, and the next frame (last 0.5) gives false.
				bool intro = (lastTrigger < initialNumber(startsNeg, ref lastTrigger) + 0.2f);
				
				lastTrigger = axis;
				return axis > initialNumber(startsNeg, ref lastTrigger) + 0.2f && intro;
			} else if (axisName.StartsWith("-")) {
				bool intro = (lastTrigger > initialNumber(startsNeg, ref lastTrigger) - 0.2f);
				
				lastTrigger = axis;
				return axis < initialNumber(startsNeg, ref lastTrigger) - 0.2f && intro;
			} else {
				return PadInput(axisName, pressStyle);
			}
			
		} else if (pressStyle == PressStyle.UP) {
			float axis = Input.GetAxisRaw(axisName.Substring(1));
			bool startsNeg = axisName.StartsWith("=");
			if (axisName.StartsWith("+") || startsNeg) {
				// UP mirrors DOWN and fires on the frame the value falls back inside the
				// threshold.
				bool intro = (lastTrigger > initialNumber(startsNeg, ref lastTrigger) + 0.2f);
				
				lastTrigger = axis;
				return axis < initialNumber(startsNeg, ref lastTrigger) + 0.2f && intro;
			} else if (axisName.StartsWith("-")) {
				bool intro = (lastTrigger < initialNumber(startsNeg, ref lastTrigger) - 0.2f);
				
				lastTrigger = axis;
				return axis > initialNumber(startsNeg, ref lastTrigger) - 0.2f && intro;
			} else {
				return PadInput(axisName, pressStyle);
			}
			
		} else {
			bool startsNeg = axisName.StartsWith("=");
			if (axisName.StartsWith("+") || startsNeg) {
				// ANY reports the held state and does not update lastTrigger.
				return Input.GetAxisRaw(axisName.Substring(1)) > initialNumber(startsNeg, ref lastTrigger) + 0.2f && Input.GetAxisRaw(axisName.Substring(1)) != initialNumber(startsNeg, ref lastTrigger);
			} else if (axisName.StartsWith("-")) {
				return Input.GetAxisRaw(axisName.Substring(1)) < initialNumber(startsNeg, ref lastTrigger) - 0.2f && Input.GetAxisRaw(axisName.Substring(1)) != 0;
			} else {
				return PadInput(axisName, pressStyle);
			}
		}
	}
}
