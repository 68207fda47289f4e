/*
 * Edits one interface color with three sliders. init loads it into the sliders, and each slider
 * callback rebuilds the color with the other two channels kept, stores it back and retints the
 * background.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorChooserScript : MonoBehaviour {

	public Slider redSlider;
	public Slider greenSlider;
	public Slider blueSlider;

	public PlayerValues settings;
	public Background background;

	Color color;

	public int index;

	public void init() {
		color = settings.interfaceColors[index];
		redSlider.value = color.r;
		greenSlider.value = color.g;
		blueSlider.value = color.b;
	}

	public void changeRed(float r) {
		float g = color.g;
		float b = color.b;
		settings.interfaceColors[index] = color = new Color(r, g, b);
		background.changeColor();
	}

	public void changeGreen(float g) {
		float r = color.r;
		float b = color.b;
		settings.interfaceColors[index] = color = new Color(r, g, b);
		background.changeColor();
	}

	public void changeBlue(float b) {
		float r = color.r;
		float g = color.g;
		settings.interfaceColors[index] = color = new Color(r, g, b);
		background.changeColor();
	}


}
