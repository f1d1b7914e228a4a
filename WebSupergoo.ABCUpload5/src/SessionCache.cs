/*
 * Keeps progress sessions in a process-wide hashtable keyed by integer ID, with new IDs drawn from
 * a cryptographic random generator. Sessions are added and removed under the table's lock, and
 * each create or remove also purges sessions that report themselves stale. GetSession never
 * returns null; an unknown ID gets a fresh state that is not stored.
 */
namespace WebSupergoo.ABCUpload5 {
  using System;
  using System.Collections;
  using System.Security.Cryptography;

  class SessionCache {
    static Hashtable sessions = new Hashtable();

    public SessionCache() {}

    static void PurgeStale() {
      ProgressState prog;
      ArrayList remlist;
      DictionaryEntry ent;
      lock (sessions.SyncRoot) {
        remlist=new ArrayList();
        IDictionaryEnumerator en=sessions.GetEnumerator();
        while (en.MoveNext()) {
          ent=(DictionaryEntry)en.Current;
          prog = (ProgressState)ent.Value;
          if (prog.IsStale()) {
            remlist.Add(ent.Key);
          }
        }
        // Keys are collected first and removed after enumerating, since a Hashtable cannot be
        // changed while it is being enumerated.
        foreach (object id in remlist) {
          sessions.Remove(id);
        }
      }
    }

    public static int NextId() {
      byte[] bytes = new byte[4];
      using (RandomNumberGenerator rng = new RNGCryptoServiceProvider()) {
        rng.GetBytes(bytes);
      }
      // Masking the sign bit keeps IDs non-negative; for example, bytes read as -5 (0xFFFFFFFB)
      // become 0x7FFFFFFB.
      return BitConverter.ToInt32(bytes, 0) & 0x7fffffff;
    }

    public static ProgressState GetSession(int inID) {
      ProgressState prog = (ProgressState)sessions[inID];
      if (prog == null) {
        //No previous session.  Someone else started ABC.  Just fake a session to use with the modifier methods to save code
        prog = new ProgressState(inID, UploadConfig.Instance.Notes.ConnectingMessage, UploadConfig.Instance.Advanced.ChunkSize);
      }
      return prog;
    }

    public static int[] GetSessionIds() {
      int[] ids;
      lock (sessions.SyncRoot) {
        ids = new int[sessions.Count];
        sessions.Keys.CopyTo(ids, 0);
      }
      return ids;
    }

    public static ProgressState CreateSession(int inID) {
      //Clean up before adding a new one
      PurgeStale();
      ProgressState prog = new ProgressState(inID, "", UploadConfig.Instance.Advanced.ChunkSize);
      lock (sessions.SyncRoot) {
        // An existing session with the same ID is replaced.
        sessions[inID] = prog;
      }
      return prog;
    }

    public static void RemoveSession(int inID) {
      lock (sessions.SyncRoot) {
        sessions.Remove(inID);
      }
      //clear old ones, and get this one gone.
      PurgeStale();
    }
  }
}
