// Stand-in for the outside service (the companion app's family sign-in and the device's local notifications). Not the real one.
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public enum MKStatus {
	MKSTATUS_INSTALLED,
	SERVICE_REQUEST_FINISH,
	COMMUNICATION_ACTIVE,
	COMMUNICATION_ACTIVE_REQUEST_IN_PROGRESS,
	COMMUNICATION_FAILED,
	TOKEN_INVALID
}

public class UserInfo {
	public Texture _texture;	// the player's avatar
}

// The players come from mk_users.txt in persistentDataPath, one name a line.
// With the file the service has answered (SERVICE_REQUEST_FINISH), without it the sign-in is missing (TOKEN_INVALID).
// A plain start hands over no player name (getNameFromPeldaNorApp is null), so the game keeps its saved one.
public class MKServices2015 : MonoBehaviour {

	public class LocalNotification {
		public string title, message;
		public int delay_seconds;
	}

	const string USERS_FILE = "mk_users.txt";

	public MKStatus SERVICE_STATUS;
	public int num_users;
	public Dictionary<string, UserInfo> users = new Dictionary<string, UserInfo>();

	// scheduled notifications by id, for tests to read.
	public static Dictionary<int, LocalNotification> notifications = new Dictionary<int, LocalNotification>();

	void Awake () {
		string path = Path.Combine(Application.persistentDataPath, USERS_FILE);
		if (!File.Exists(path)) {
			SERVICE_STATUS = MKStatus.TOKEN_INVALID;
			return;
		}

		foreach (string line in File.ReadAllLines(path)) {
			string name = line.Trim();
			if (name.Length == 0 || users.ContainsKey(name))
				continue;
			UserInfo info = new UserInfo();
			info._texture = new Texture2D(64, 64, TextureFormat.ARGB32, false) { name = name };	// blank avatar, named after its player
			users.Add(name, info);
		}
		num_users = users.Count;
		SERVICE_STATUS = MKStatus.SERVICE_REQUEST_FINISH;
	}

	public string getNameFromPeldaNorApp () {
		return null;
	}

	public Texture AvatarImage (string name) {
		UserInfo info;
		return users.TryGetValue(name, out info) ? info._texture : null;
	}

	// the game has read the answer: the link is up.
	public void RefreshDone () {
		if (SERVICE_STATUS == MKStatus.SERVICE_REQUEST_FINISH || SERVICE_STATUS == MKStatus.COMMUNICATION_ACTIVE_REQUEST_IN_PROGRESS)
			SERVICE_STATUS = MKStatus.COMMUNICATION_ACTIVE;
	}

	public static void OpenLogin () {
		Engine.Log("mk services: open login");
	}

	public static void AddLocalNotification (string title, string message, int delay_seconds, int id) {
		LocalNotification n = new LocalNotification();
		n.title = title;
		n.message = message;
		n.delay_seconds = delay_seconds;
		notifications[id] = n;
		Engine.Log("mk services: notification " + id + " in " + delay_seconds + " s: " + title + ": " + message);
	}

	public static void DeleteLocalNotification (int id) {
		notifications.Remove(id);
		Engine.Log("mk services: notification " + id + " deleted");
	}
}
