using UnityEngine;

//questo script serve per gestire la mesh della spline, nei vari controlpoint tra due punti di curva avrò
//i punti [left,right] del controlpoint. 
//Verranno anche fatte le colliders che terranno il foglio di strada e i muri di collisione
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider))]
[ExecuteInEditMode]
public class SplineTrack : MonoBehaviour {

	public bool connect_track_with_base; //collega i punti con la base del mesh
	public float base_altitude;	//ogni valore che va oltre può diventare questo valore

	public BezierSpline[] splines;

	//muro di collisione agli estremi della strada su cui posso mettere anche la tavoletta di legno per staccare le macchine
	GameObject[] wall_colliders;

	public float walls_height = 10;
	public int sampling_points_num = 100;

	public bool walls_are_vertical = true;

	//questa distanza determina di quanto i due punti di collisione dovranno allontanarsi prima di essere messi nel mesh_collider
	public float physical_walls_distance = 0.1f;
	//funzione pubblica che mi restituisce il punto di t della spline a seconda dell'orizzontalità
	public Vector3 GetTrackPoint(float t, float horizontal = 0.5f)
	{
		//portiamo t nei valori prestabiliti, se esce fuori
		if (t < 0 || t > 1)
			t -= Mathf.FloorToInt(t);
		
		// horizontal 0 gives the left edge, 1 the right edge and 0.5 the centre line.
		return Vector3.Lerp(splines[0].GetPoint(t), splines[1].GetPoint(t), horizontal);
	}
	//funzione pubblica che mi restituisce la direzione tangente del tracciato a t a seconda dell'orizzontalità
	public Vector3 GetTrackDirection(float t, float horizontal = 0.5f)
	{
		//portiamo t nei valori prestabiliti, se esce fuori
		if (t < 0 || t > 1)
			t -= Mathf.FloorToInt(t);
		
		return Vector3.Lerp(splines[0].GetDirection(t), splines[1].GetDirection(t), horizontal);
	}
	//funzione pubblica che mi restituisce la direzione up del tracciato a t a seconda dell'orizzontalità
	public Vector3 GetTrackUpDirection(float t, float horizontal = 0.5f)
	{
		//portiamo t nei valori prestabiliti, se esce fuori
		if (t < 0 || t > 1)
			t -= Mathf.FloorToInt(t);
		
		Vector3 point_left = splines[0].GetPoint(t);
		Vector3 point_right = splines[1].GetPoint(t);
		
		// Both cross products point the same way because the second is negated with the operands
		// reversed, so the blend gives the up vector across the width.
		return Vector3.Lerp(Vector3.Cross(splines[0].GetDirection(t), point_right - point_left).normalized,
		                    -Vector3.Cross(splines[1].GetDirection(t), point_left - point_right).normalized,
		                    horizontal);
	}
	
	//funzione per generare la mesh a partire da due curve spline. Questo determina proprio il tracciato
	//lo scandisco nel tempo con un sampling_points e costruisco la ribbon
	//se lo scriviamo nell'awake mantiene la visualizzazione durante craft
	public void Awake ()
	{
		UpdateTrackMesh();
	}

	//misuro la lunghezza del tracciato in modo approssimato (dal valore del sampling_points_num)
	public float GetApproximatedTrackLength ()
	{
		float track_length = 0;
		float t = 0;
		// Sums chord lengths over sampling_points_num segments. More samples give a closer value,
		// but a chord is never longer than the curve.
		float delta = 1.0f / sampling_points_num;
		for (int i=0; i<sampling_points_num; i++)
		{
			Vector3 distance = GetTrackPoint(t) - GetTrackPoint(t+delta);
			track_length += distance.magnitude;
			t += delta;
		}

		return track_length;
	}

	//genero la mesh del tracciato per il disegno e per la fisica
	public void UpdateTrackMesh ()
	{
		//verifico che esistano gli oggetti necessari
		MeshFilter mesh_filter = GetComponent<MeshFilter>();
		MeshCollider mesh_collider = GetComponent<MeshCollider>();
		
		if (mesh_filter == null)
		{
			Debug.LogError("Manca il componente Mesh Filter! Non posso fare la mesh di collisione del tracciato");
			return;
		}
		
		if (mesh_collider == null)
		{
			Debug.LogError("Manca il componente Mesh Collider! Non posso fare la mesh di collisione del tracciato");
			return;
		}
		
		//verifico che ci siano esattamente due splines
		if (splines.Length != 2)
		{
			Debug.LogError("Ci sono "+splines.Length+" spline, ce ne devono essere esattamente 2 per fare il tracciato");
			return;
		}
		
		
		//recupero il mesh, se non esiste lo creo
		Mesh m = mesh_filter.sharedMesh;
		// A missing mesh is created with HideAndDontSave, so it is not saved with the scene and is
		// rebuilt each time Awake runs.
		if (m == null)
		{
			m = new Mesh();
			m.name = "Track Mesh";
			m.hideFlags = HideFlags.HideAndDontSave;
		}
		else
		{
			m.Clear(false);
		}
		
		// Six vertices per section cover the connect_track_with_base case; without it only four
		// are filled and the rest stay at zero.
		Vector3[] vertices = new Vector3[6 * (sampling_points_num+1)];
		// 30 indices per segment fit the base case (5 quads); without it only 18 are used and the
		// rest stay zero, giving degenerate triangles.
		int[] triangles = new int[30 * sampling_points_num];
		Vector2[] uv = new Vector2[6 * (sampling_points_num+1)];
		
		//indici per aggiungere elementi agli array
		int vertex_idx = 0;
		int triangles_idx = 0;
		int uv_idx = 0;
		
		//inizializzo delta_t e la t sulla spline
		float t = 0;
		float delta = 1.0f / sampling_points_num;
		for (int i=0; i<(sampling_points_num+1); i++)
		{
			//per ogni posizione ottengo i 4 punti della curva e poi faccio il relativo mesh
			//in left e right ho due vertici di un controllpoint adiacente di una certa pos
			Vector3 left = splines[0].GetPoint(t);
			Vector3 right = splines[1].GetPoint(t);

			//trasformo left e right in punti relativi all'oggetto
			left = transform.InverseTransformPoint(left);
			right = transform.InverseTransformPoint(right);
			
			//se il punto si trova più in basso del base_altitude allora base_altitude diventa la nuova y
			if (left.y < base_altitude)
				left.Set(left.x, base_altitude, left.z);
			if (right.y < base_altitude)
				right.Set(right.x, base_altitude, right.z);
			
			//calcolo il punto left_up e right_up della sezione
			Vector3 left_up;
			Vector3 right_up;
			if (walls_are_vertical)
			{
				left_up = left + Vector3.up * walls_height;
				right_up = right + Vector3.up * walls_height;
			}
			else
			{
				left_up = left + Vector3.Cross(splines[0].GetDirection(t), right-left).normalized*walls_height ;
				right_up = right + (-Vector3.Cross(splines[1].GetDirection(t), left-right).normalized)*walls_height;
			}
			
			//aggiungo i vertici all'array
			vertices[vertex_idx++] = left;
			vertices[vertex_idx++] = right;
			vertices[vertex_idx++] = left_up;
			vertices[vertex_idx++] = right_up;
			if (connect_track_with_base) //se bisogna connettere la traccia con la base
			{
				Vector3 left_base = new Vector3(left.x, base_altitude, left.z);
				Vector3 right_base = new Vector3(right.x, base_altitude, right.z);
				vertices[vertex_idx++] = left_base;
				vertices[vertex_idx++] = right_base;
			}
			
			//aggiungo gli uv all'array
			uv[uv_idx++] = new Vector2(0,0);
			uv[uv_idx++] = new Vector2(0,1);
			uv[uv_idx++] = new Vector2(1,0);
			uv[uv_idx++] = new Vector2(1,1);
			if (connect_track_with_base)
			{
				uv[uv_idx++] = new Vector2(1,0);
				uv[uv_idx++] = new Vector2(1,1);
			}
			
			//aggiungo i triangoli che collegano l'ultima sezione con la nuova sezione
			if (i > 0)
			{
				//disegno i triangoli dell'ultima sezione
				if (connect_track_with_base)
				{
					// Each section is 6 vertices here, so the current section starts 6 after the
					// previous one (offsets 6..11).
					int base_idx = vertex_idx - 12;
					triangles[triangles_idx++] = base_idx+0;
					triangles[triangles_idx++] = base_idx+6;
					triangles[triangles_idx++] = base_idx+1;
					triangles[triangles_idx++] = base_idx+1;
					triangles[triangles_idx++] = base_idx+6;
					triangles[triangles_idx++] = base_idx+7;
					
					triangles[triangles_idx++] = base_idx+0;
					triangles[triangles_idx++] = base_idx+2;
					triangles[triangles_idx++] = base_idx+6;
					triangles[triangles_idx++] = base_idx+2;
					triangles[triangles_idx++] = base_idx+8;
					triangles[triangles_idx++] = base_idx+6;
					
					//lato destro
					triangles[triangles_idx++] = base_idx+3;
					triangles[triangles_idx++] = base_idx+1;
					triangles[triangles_idx++] = base_idx+7;
					triangles[triangles_idx++] = base_idx+3;
					triangles[triangles_idx++] = base_idx+7;
					triangles[triangles_idx++] = base_idx+9;
					
					triangles[triangles_idx++] = base_idx+0;
					triangles[triangles_idx++] = base_idx+4;
					triangles[triangles_idx++] = base_idx+10;
					triangles[triangles_idx++] = base_idx+0;
					triangles[triangles_idx++] = base_idx+10;
					triangles[triangles_idx++] = base_idx+6;
					
					triangles[triangles_idx++] = base_idx+1;
					triangles[triangles_idx++] = base_idx+11;
					triangles[triangles_idx++] = base_idx+5;
					triangles[triangles_idx++] = base_idx+1;
					triangles[triangles_idx++] = base_idx+7;
					triangles[triangles_idx++] = base_idx+11;
				}
				else
				{
					// Each section is 4 vertices here; offsets 4..7 are the current section.
					int base_idx = vertex_idx - 8;
					triangles[triangles_idx++] = base_idx+0;
					triangles[triangles_idx++] = base_idx+5;
					triangles[triangles_idx++] = base_idx+1;
					
					triangles[triangles_idx++] = base_idx+0;
					triangles[triangles_idx++] = base_idx+4;
					triangles[triangles_idx++] = base_idx+5;
					
					triangles[triangles_idx++] = base_idx+0;
					triangles[triangles_idx++] = base_idx+2;
					triangles[triangles_idx++] = base_idx+4;
					
					triangles[triangles_idx++] = base_idx+2;
					triangles[triangles_idx++] = base_idx+6;
					triangles[triangles_idx++] = base_idx+4;
					
					//lato destro
					triangles[triangles_idx++] = base_idx+5;
					triangles[triangles_idx++] = base_idx+3;
					triangles[triangles_idx++] = base_idx+1;
					
					triangles[triangles_idx++] = base_idx+5;
					triangles[triangles_idx++] = base_idx+7;
					triangles[triangles_idx++] = base_idx+3;
				}
			}
			
			//incremento di un delta t la spline
			t += delta;
		}

		// Must run before m.vertices is assigned; it reads the section layout (4 or 6 per section)
		// from the vertex array.
		BuildCollisionWalls (ref vertices);
		
		//creo la mesh
		m.vertices = vertices;
		m.triangles = triangles;
		m.uv = uv;
		m.RecalculateBounds();
		m.RecalculateNormals();
		
		mesh_filter.sharedMesh = m;
		// Assigns the same mesh to rendering and the collider; at runtime RaceLogic turns this
		// collider off.
		mesh_collider.sharedMesh = m;
	}

	//questa funzione disegna lo spazio del tracciato e in questo momento viene resa disponibile la collisione dei lati
	void BuildCollisionWalls (ref Vector3[] mesh_vertices)
	{
		//istanzio gli oggetti per i collider
		wall_colliders = new GameObject[2];
		Mesh[] collider_meshes = new Mesh[2];
		
		int collider_idx = 0;
		// Expects exactly two children named "Wall", each with a MeshFilter and a MeshCollider; with
		// fewer no walls are built, and a third would overrun the two-element arrays.
		Transform[] child_transforms = GetComponentsInChildren<Transform>();
		for (int i=0; i<child_transforms.Length; i++)
		{
			if (child_transforms[i].name != "Wall")
				continue;
			
			GameObject child_collider = child_transforms[i].gameObject;
			wall_colliders[collider_idx] = child_collider;
			
			//ottengo il mesh filter del collider figlio, se non esiste lo creo da zero
			Mesh col_mesh = child_collider.GetComponent<MeshFilter>().sharedMesh;
			if (col_mesh == null)
			{
				col_mesh = new Mesh();
				col_mesh.name = "Wall Mesh";
				col_mesh.hideFlags = HideFlags.HideAndDontSave;
			}
			else
			{
				col_mesh.Clear(false);
			}
			collider_meshes[collider_idx] = col_mesh;
			
			collider_idx++;
		}
		if (collider_idx < 2)
		{
			Debug.LogError("Ci sono "+collider_idx+" figli Wall, ce ne devono essere esattamente 2 per fare i muri di collisione");
			return;
		}
		
		Vector3[,] collider_vertices = new Vector3[2,2*(sampling_points_num+1)];
		int[,] collider_triangles = new int[2,6 * sampling_points_num];
		
		int vertices_idx = 0;
		int triangles_idx = 0;
		
		int delta_mesh = 4;
		if (connect_track_with_base)
			delta_mesh = 6;
		
		for (int i=0; i<(sampling_points_num+1); i++)
		{
			Vector3 left = mesh_vertices[i*delta_mesh];
			Vector3 right = mesh_vertices[i*delta_mesh + 1];
			
			// Moves each edge point physical_walls_distance toward the other side. Right moves
			// toward the already moved left, so with 0.1 each point moves in by 0.1.
			left = left + (right - left).normalized * physical_walls_distance;
			right = right + (left - right).normalized * physical_walls_distance;

			collider_vertices[0,vertices_idx] = left;
			collider_vertices[1,vertices_idx++] = right;
			
			left = mesh_vertices[i*delta_mesh + 2];
			right = mesh_vertices[i*delta_mesh + 3];

			left = left + (right - left).normalized * physical_walls_distance;
			right = right + (left - right).normalized * physical_walls_distance;
			
			collider_vertices[0,vertices_idx] = left;
			collider_vertices[1,vertices_idx++] = right;

			if (i > 0)
			{
				int base_triangle = vertices_idx - 4;
				
				collider_triangles[0,triangles_idx++] = base_triangle;
				collider_triangles[0,triangles_idx++] = base_triangle+1;
				collider_triangles[0,triangles_idx++] = base_triangle+2;
				
				collider_triangles[0,triangles_idx++] = base_triangle+1;
				collider_triangles[0,triangles_idx++] = base_triangle+3;
				collider_triangles[0,triangles_idx++] = base_triangle+2;
				
				// Both walls share the same index range; wall 1 writes the same quad with the
				// winding reversed so its faces point the other way.
				triangles_idx -= 6;

				collider_triangles[1,triangles_idx++] = base_triangle+2;
				collider_triangles[1,triangles_idx++] = base_triangle+1;
				collider_triangles[1,triangles_idx++] = base_triangle;
				
				collider_triangles[1,triangles_idx++] = base_triangle+3;
				collider_triangles[1,triangles_idx++] = base_triangle+1;
				collider_triangles[1,triangles_idx++] = base_triangle+2;
			}
		}
		
		//creo le mesh dei colliders
		for (int i=0; i<2; i++)
		{
			//faccio il mesh collider del lato i
			Mesh mesh = collider_meshes[i];
			
			
			Vector3[] final_mesh_vertices = new Vector3[2*(sampling_points_num+1)];
			int[] final_mesh_triangles = new int[6 * sampling_points_num];
			
			for (int j=0; j<2*(sampling_points_num+1); j++)
				final_mesh_vertices[j] = collider_vertices[i,j];
			for (int j=0; j<6 * sampling_points_num; j++)
				final_mesh_triangles[j] = collider_triangles[i,j];
			
			
			mesh.vertices = final_mesh_vertices;
			mesh.triangles = final_mesh_triangles;
			
			mesh.RecalculateBounds();
			mesh.RecalculateNormals();
			
			wall_colliders[i].GetComponent<MeshFilter>().sharedMesh = mesh;

			//rebuild delle mesh collider
			MeshCollider mesh_collider = wall_colliders[i].GetComponent<MeshCollider>();
			// Clearing the shared mesh first makes the MeshCollider rebuild even when the same
			// Mesh object is assigned again.
			mesh_collider.sharedMesh = null;
			mesh_collider.sharedMesh = mesh;
		}
	}
}
