// The 13 car prefabs in CarsNames order: the visuals RaceLogic puts on the race cars, with the
// children CarRun, WheelController, ShadowUnderCar and the start mini-games walk.
using UnityEngine;

namespace Host
{
	public static class CarPrefabs
	{
		// PlayerData.GetCarPrefabName's names, in CarsNames order.
		static readonly string[] names = {
			"PinCars_4", "PinCars_2", "PinCars_3", "PinCars_1",
			"Monsterjam_rosso", "Monsterjam_blu", "Monsterjam_verde",
			"HidingRacers_1", "HidingRacers_2",
			"Gogans_cocco", "Gogans_lupo", "Gogans_rino", "Gogans_tigre" };

		// Engine prefabs: kept across loads, never woken, not found; Instantiate gives live clones.
		public static GameObject[] Build()
		{
			GameObject[] cars = new GameObject[names.Length];
			for (int i = 0; i < names.Length; i++)
				cars[i] = Car(names[i]);
			return cars;
		}

		static GameObject Car(string name)
		{
			Material mat = new Material(Shader.Find("Standard")) { name = name };
			GameObject car = Engine.MakePrefab(Host.Build.Go(name));
			// the body (the plane mini-game opens it) and the plane that hides in it.
			Renderer(Host.Build.Go("auto", car, new Vector3(0f, 0.3f, 0f)), mat);
			Renderer(Host.Build.Go("aereo", car, new Vector3(0f, 0.8f, 0f)), mat);

			// CarRun.Start: transform.GetChild(0).FindChild("GogansFx"); the push mini-game plays Fx_Gogans1..3.
			GameObject gogans = Host.Build.Go("GogansFx", car, new Vector3(0f, 0f, 1f));
			for (int i = 1; i <= 3; i++)
				Host.Build.Go<ParticleSystem>("Fx_Gogans" + i, gogans);

			// CarRun: "pfx_boost" and its children fill pfx_boost[4]; pfx_drift[0..1] rear, [2..3] front.
			GameObject boost = Host.Build.Go<ParticleSystem>("pfx_boost", car, new Vector3(0f, 0.3f, 1f)).gameObject;
			foreach (string b in new[] { "boost_flame", "boost_smoke", "boost_sparks" })
				Host.Build.Go<ParticleSystem>(b, boost);
			string[] wheels = { "RL", "RR", "FL", "FR" };
			for (int i = 0; i < wheels.Length; i++)
				Host.Build.Go<ParticleSystem>("pfx_wheel_drift_" + wheels[i], car, WheelPos(wheels[i]));

			foreach (string w in wheels)
			{
				GameObject wheel = Host.Build.Go("wheel_" + w, car, WheelPos(w));
				Renderer(wheel, mat);
				WheelController wc = wheel.Add<WheelController>();
				wc.is_steering = w[0] == 'F';
				wc.rotation_speed = 360f;
			}
			return car;
		}

		// The visual faces the car's back (RaceLogic turns it 180 degrees): front wheels at -z.
		static Vector3 WheelPos(string w)
		{
			return new Vector3(w[1] == 'L' ? 0.45f : -0.45f, 0.2f, w[0] == 'F' ? -0.6f : 0.6f);
		}

		static void Renderer(GameObject go, Material mat)
		{
			go.Add<MeshRenderer>().sharedMaterial = mat;
		}
	}
}
