/*
 * Loads a grid layout from a JSON file named after a script and checks each declared piece. The
 * constructor reads Grid.Size for the cell counts, then walks the TangibleObjects list, checking
 * each piece's number, color, rotation and start cell before storing it under its number. Any
 * broken rule throws GridConfigurationError, so the constructor never returns a partly built
 * configuration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JSONObjectLibrary;
using UnityEngine;
using UnityEngine.Networking;
using TangibleScript.Evaluation;

namespace TangibleScript.Configuration{
	public class GridConfiguration{
		public int VerticalCellCount;
		public int HorizontalCellCount;
		public Dictionary<int, TangibleObjectConfiguration> TangibleObjects = new Dictionary<int, TangibleObjectConfiguration>();
		private const string ConfigExtension = ".config.json";
		private JSONObject jsonObject;
		private string configPath;
		
		public GridConfiguration(string scriptName){
			// For a script named "level1", the file read is "level1.config.json".
			this.configPath = scriptName + ConfigExtension;
			
			// Lecture du fichier de configuration
			if(configPath.Contains("://") || configPath.Contains(":///")){
				// Navigateur
				UnityWebRequest www = UnityWebRequest.Get(configPath);
				www.SendWebRequest();

				// Spins until the request finishes, so the constructor stays synchronous and the
				// text is available on the next line.
				while(!www.isDone){
					// Wait
				}

				this.jsonObject = new JSONObject(www.downloadHandler.text);
				www.Dispose();
			}
			else{
				// Standalone
				this.jsonObject = new JSONObject(File.ReadAllText(configPath));
			}
			
			JSONObject gridSizeJO = this.jsonObject["Grid"]["Size"];
			this.HorizontalCellCount = (int)gridSizeJO["X"].i;
			this.VerticalCellCount = (int)gridSizeJO["Y"].i;
			
			foreach(JSONObject tangibleObject in this.jsonObject["TangibleObjects"].list){
				int number = (int)tangibleObject["Number"].i;
				
				// Numbers key the dictionary, so each must be unique and must be a single digit
				// from 0 to 9.
				if(this.TangibleObjects.ContainsKey(number))
					throw new GridConfigurationError("Object number " + number + " already exists");
				
				if(number < 0 || number > 9)
					throw new GridConfigurationError("Invalid object number : " + number + "\t(it should be a decimal digit)");
				
				// The default color has any hue, saturation 0.4–0.6 and value 0.7–0.9. A Color
				// entry replaces it but must parse as an HTML color string.
				Color color = UnityEngine.Random.ColorHSV(0, 1, 0.4f, 0.6f, 0.7f, 0.9f);
				if(tangibleObject.keys.Contains("Color")){
					if(!ColorUtility.TryParseHtmlString(tangibleObject["Color"].str,out color))
						throw new GridConfigurationError("The color of object number " + number + " is incorrect");
				}

				int rotation = (int)tangibleObject["Rotation"].i;
				
				// For example, 100 fails because 100 % 45 = 10, and the message suggests
				// RoundToInt(2.22) * 45 = 90.
				if(rotation % 45 != 0)
					throw new GridConfigurationError("The specified rotation of object number " +
					                                 number +
					                                 " (" + rotation +
					                                 "°) is not a multiple of 45\t[closest valid rotation : " + Mathf.RoundToInt(rotation / 45f) * 45 + "° ]");
				
				JSONObject positionJO = tangibleObject["StartPosition"];
				int posX = (int)positionJO["X"].i;
				// The start cell must satisfy 0 ≤ X < HorizontalCellCount and 0 ≤ Y <
				// VerticalCellCount.
				if(posX < 0 || posX >= this.HorizontalCellCount)
					throw new GridConfigurationError(
						"The position of object number " + number + " on the x axis is incorrect");
				
				int posY = (int)positionJO["Y"].i;
				if(posY < 0 || posY >= this.VerticalCellCount)
					throw new GridConfigurationError("The position of object number " + number + " on the y axis is incorrect");
				
				this.TangibleObjects.Add(number, new TangibleObjectConfiguration(posX, posY, rotation, color));
			}

		}
	}
}
