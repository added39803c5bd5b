/*
 * Keeps one Model per name in a static dictionary, creating a new auto-building GameObject with a
 * Model component when the name is missing or its stored model is null. AddHouseBrush adds a
 * HouseBrush with the given outline and thickness to a model and does nothing for a null model.
 */
using UnityEngine;
using System.Collections.Generic;
using wgModule.wgBSP;

namespace MinoLix.Game.wgBSP
{
	public static class ModelFactory
	{
		static Dictionary<string, Model> m_Models = new Dictionary<string, Model>();

		static Model GetModel(string name)
		{
			Model model;
			if (m_Models.TryGetValue(name, out model) && model != null)
				return model;
			model = new GameObject(name, typeof(Model)).GetComponent<Model>();
			model.isAutoBuild = true;
			m_Models[name] = model;
			return model;
		}

		static void AddHouseBrush<T>(this Model model, BrushType addOrsub, string name, List<Vector3> polygon, float fThickness) where T:IPolyFlagsSetter, new()
		{
			if (null == model)
			{
				return;
			}

			HouseBrush<T> brush = model.AddBrush<HouseBrush<T>>(addOrsub, name) as HouseBrush<T>;
			brush.Vertices = polygon;
			brush.Thickness = fThickness;
		}


	}


}
