// Stand-in for the Unity engine: MonoBehaviour, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
  public class MonoBehaviour : Behaviour
  {
    internal bool awoken, started;
    public Coroutine StartCoroutine(IEnumerator routine)
    {
      if (routine == null) throw new NullReferenceException("routine is null");
      if (go == null || !go.activeInHierarchy || destroyed)
      {
        Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
        return null;
      }
      var c = new Coroutine(this, routine);
      Engine.coroutines.Add(c);
      c.Advance();
      return c;
    }
    public Coroutine StartCoroutine(string methodName)
    {
      MethodInfo m = Engine.FindMessage(GetType(), methodName);
      if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
      var e = Engine.Invoke(this, m, null) as IEnumerator;
      if (e == null) return null;
      Coroutine c = StartCoroutine(e);
      if (c != null) c.methodName = methodName;
      return c;
    }
    public void StopAllCoroutines()
    {
      foreach (Coroutine c in Engine.coroutines.ToArray()) if (c.owner == this) c.Stop();
    }
    public void StopCoroutine(string methodName)
    {
      foreach (Coroutine c in Engine.coroutines.ToArray()) if (c.owner == this && c.methodName == methodName) c.Stop();
    }
  }

  public class YieldInstruction { }
  public sealed class WaitForEndOfFrame : YieldInstruction { }
  public sealed class WaitForSeconds : YieldInstruction
  {
    internal float m_Seconds;
    public WaitForSeconds(float seconds) { m_Seconds = seconds; }
  }
  public sealed class Coroutine : YieldInstruction
  {
    internal readonly MonoBehaviour owner;
    internal string methodName;
    readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal object waitFor;
    internal float resumeAt;
    internal int stepFrame, stepSerial;
    internal bool done;
    internal static int serial;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
    internal void Stop() { done = true; stack.Clear(); Engine.coroutines.Remove(this); }

    // Runs the routine up to its next yield; nested IEnumerators run inside it.
    internal void Advance()
    {
      stepFrame = Time.frameCount; stepSerial = ++serial;
      while (!done)
      {
        if (stack.Count == 0)
        {
          Stop();
          foreach (Coroutine c in Engine.coroutines.ToArray()) if (c.waitFor == this && !c.done) c.Advance();
          return;
        }
        IEnumerator top = stack.Peek();
        bool more;
        try { more = top.MoveNext(); }
        catch (Exception e) { Debug.LogException(e, owner); Stop(); return; }
        if (!more) { stack.Pop(); continue; }
        object y = top.Current;
        if (y is IEnumerator nested) { stack.Push(nested); continue; }
        waitFor = y;
        if (y is WaitForSeconds w) resumeAt = Time.time + w.m_Seconds;
        return;
      }
    }

    internal bool Ready(bool endOfFrame, int endPhaseSerial)
    {
      if (waitFor is WaitForEndOfFrame) return endOfFrame && stepSerial <= endPhaseSerial;
      if (endOfFrame || stepFrame >= Time.frameCount) return false;
      if (waitFor is WaitForSeconds) return Time.time >= resumeAt;
      if (waitFor is Coroutine c) return c.done;
      if (waitFor is WWW www) return www.isDone;
      return true;
    }
  }
}
