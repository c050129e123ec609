/*
 * Exports the debugger operations to libcordbg.so as function pointers and runs the debuggee under
 * Mono's soft debugger. Register wraps each operation so a thrown exception becomes a default
 * return value. myRun launches mono, enables the assembly-load and exception requests, binds the
 * stored breakpoints, and leaves myWait to pump event sets until the first stop. myContinue and
 * myStep resume the debuggee and call myWait again. The VM, the stopped thread and the stopped
 * flag are shared static state that myEnd resets when the process ends; breakpoints outlive a run
 * and are bound again by each myRun.
 */
using System;
using System.Collections.Generic;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;
using System.IO;
using System.Runtime.InteropServices;
using Mono.Debugger.Soft;

namespace Cordbg
{
	/// <summary>
	/// The managed side of cordbg: drives the debuggee through Mono's soft debugger. libcordbg.so opens
	/// this assembly on its first call and calls Register, which hands it one function pointer per export.
	/// Every call runs on the caller's thread and returns with the debuggee stopped or gone.
	/// </summary>
	public static partial class Engine
	{
		/// <summary>A line number reported for code without a source line (the pdb's hidden line).</summary>
		private const int HiddenLine = 0xfeefee;
		/// <summary>
		/// Delegate shapes of the native slots: text arguments arrive as pointers to UTF-16 strings
		/// read with PtrToStringUni, and out buffers are filled through myWrite with a capacity in
		/// characters.
		/// </summary>
		private delegate void VoidEntry();
		private delegate bool BoolEntry();
		private delegate int TextEntry(IntPtr text);
		private delegate void TextVoidEntry(IntPtr text);
		private delegate bool SourceEntry(IntPtr buffer, int length, out int startLine, out int startColumn, out int endLine, out int endColumn);
		private delegate IntPtr HandleEntry();
		private delegate IntPtr HandleOfEntry(IntPtr handle);
		private delegate IntPtr HandleAtEntry(IntPtr handle, int index);
		private delegate int IntOfEntry(IntPtr handle);
		private delegate void ReleaseEntry(ref IntPtr handle);
		private delegate void ContentEntry(IntPtr handle, int allocsize, out int wrotesize, IntPtr buffer);
		private delegate void NameEntry(IntPtr module, uint token, IntPtr buffer);
		private delegate void TextOfEntry(IntPtr handle, IntPtr buffer, int capacity);
		private delegate int SignatureEntry(IntPtr handle, IntPtr data, int length);
		private delegate IntPtr NamedAtEntry(IntPtr handle, int index, IntPtr name, int capacity);
		private delegate int CountEntry(IntPtr handle, int kind);
		private delegate IntPtr VarEntry(IntPtr handle, int kind, int index, IntPtr name, int capacity);

		/// <summary>
		/// cordbg_set is called once per slot by Register; cordbg_exception receives a value handle
		/// while a thrown exception holds the debuggee; cordbg_exit is called from myEnd when
		/// notification is asked for.
		/// </summary>
		[DllImport("cordbg")]
		private static extern void cordbg_set(string name, IntPtr function);
		[DllImport("cordbg")]
		private static extern void cordbg_exception(IntPtr value);
		[DllImport("cordbg")]
		private static extern void cordbg_exit();

		/// <summary>The delegates behind the slots, kept alive for the life of the process.</summary>
		private static List<Delegate> myEntries = new List<Delegate>();
		/// <summary>
		/// myStopped is true only while the debuggee is suspended at a stop reported to the caller,
		/// and myThread is the thread of that stop; every frame and source query checks both.
		/// </summary>
		private static VirtualMachine myVm;
		private static ThreadMirror myThread;
		private static bool myStopped;
		/// <summary>
		/// Breakpoint on the first location of the entry point, made on the first assembly load
		/// that has one; it is disabled once hit and cleared by myEnd, so each run stops at Main
		/// once.
		/// </summary>
		private static BreakpointEventRequest myMainRequest;
		private static AssemblyLoadEventRequest myLoadRequest;
		/// <summary>Breakpoints by id: file, line and the requests that bind them.</summary>
		private static Dictionary<int, Bp> myBreakpoints = new Dictionary<int, Bp>();
		/// <summary>
		/// Pre-incremented, so ids start at 1 and 0 stays free as the failure value BreakpointSet's
		/// guard returns.
		/// </summary>
		private static int myNextBreakpoint;

		private class Bp
		{
			public string File;
			public int Line;
			/// <summary>
			/// A bound breakpoint has Requests; an unbound one waits through TypeLoad instead, and
			/// myBind(bp, type) drops TypeLoad as soon as any request exists.
			/// </summary>
			public List<BreakpointEventRequest> Requests = new List<BreakpointEventRequest>();
			public TypeLoadEventRequest TypeLoad;
		}

		/// <summary>
		/// Hands libcordbg.so one function pointer per export.
		/// </summary>
		public static void Register()
		{
			// Alloc and Release both end any running debuggee without calling cordbg_exit, so a
			// new session starts with no process.
			mySet("DebuggeeAlloc", new VoidEntry(() => myGuard(() => myKill(false))));
			mySet("DebuggeeRelease", new VoidEntry(() => myGuard(() => myKill(false))));
			// On an exception the guard returns 1, the NotExecutable RunState.
			mySet("DebuggeeRun", new TextEntry(p => myGuard(() => myRun(Marshal.PtrToStringUni(p)), 1)));
			mySet("DebuggeeKill", new VoidEntry(() => myGuard(() => myKill(true))));
			// IsActive needs a stopped debuggee, while IsProcessActive only needs a live VM, so a
			// running program is a process without being active.
			mySet("DebuggeeIsActive", new BoolEntry(() => myVm != null && myStopped));
			mySet("DebuggeeIsProcessActive", new BoolEntry(() => myVm != null));
			mySet("DebuggeeGo", new VoidEntry(() => myGuard(() => myContinue(null))));
			mySet("DebuggeeStepIn", new VoidEntry(() => myGuard(() => myStep(StepDepth.Into))));
			mySet("DebuggeeStepOver", new VoidEntry(() => myGuard(() => myStep(StepDepth.Over))));
			mySet("DebuggeeSourceVisible", new BoolEntry(() => myGuard(() => { StackFrame f = myTopFrame(); return f != null && !string.IsNullOrEmpty(f.FileName); }, false)));
			mySet("DebuggeeGetSource", new SourceEntry(myGetSource));
			// A failed parse or bind returns 0, which is never a breakpoint id.
			mySet("BreakpointSet", new TextEntry(p => myGuard(() => myBreakpointSet(Marshal.PtrToStringUni(p)), 0)));
			mySet("BreakpointRemove", new TextVoidEntry(p => myGuard(() => myBreakpointRemove(Marshal.PtrToStringUni(p)))));
			// The chain handle holds the frames read at this moment; while the debuggee runs there
			// is no chain and the result is 0.
			mySet("ChainAlloc", new HandleEntry(() => myGuard(() => myStopped ? myAdd(myThread.GetFrames()) : IntPtr.Zero, IntPtr.Zero)));
			mySet("ChainRelease", new ReleaseEntry(myRelease));
			mySet("ChainGetFrameCount", new IntOfEntry(h => myGuard(() => myGet<StackFrame[]>(h).Length, 0)));
			// An index outside the frame array throws inside the guard and yields 0.
			mySet("ChainGetFrameAt", new HandleAtEntry((h, i) => myGuard(() => myAdd(myGet<StackFrame[]>(h)[i]), IntPtr.Zero)));
			// A value that is not a string gives null from the cast, which myAdd turns into the 0
			// handle.
			mySet("StringAllocIF", new HandleOfEntry(h => myGuard(() => myAdd(myGet<Val>(h).Value as StringMirror), IntPtr.Zero)));
			mySet("StringReleaseIF", new ReleaseEntry(myRelease));
			mySet("StringGetLength", new IntOfEntry(h => myGuard(() => myGet<StringMirror>(h).Value.Length, 0)));
			mySet("StringGetContent", new ContentEntry(myStringGetContent));
			// The buffer is taken as 128 characters, so at most 127 are written; the token indexes
			// the types myEncode numbered.
			mySet("SigGetNameFromToken", new NameEntry((m, t, p) => myGuard(() => myWrite(p, 128, myTypeOfToken(t).FullName))));
			myRegisterValues();
		}
		/// <summary>
		/// The delegate is kept in myEntries before its pointer is handed out, so the garbage
		/// collector cannot free it while native code can still call it.
		/// </summary>
		private static void mySet(string name, Delegate entry)
		{
			myEntries.Add(entry);
			cordbg_set(name, Marshal.GetFunctionPointerForDelegate(entry));
		}
		/// <summary>Runs an entry; an exception must not cross the native frames.</summary>
		private static T myGuard<T>(Func<T> body, T failed)
		{
			try
			{
				return body();
			}
			catch(Exception e)
			{
				Console.Error.WriteLine("cordbg: " + e.Message);
				return failed;
			}
		}
		private static void myGuard(Action body)
		{
			myGuard(() => { body(); return 0; }, 0);
		}
		/// <summary>Writes at most capacity-1 UTF-16 characters and a 0.</summary>
		private static void myWrite(IntPtr buffer, int capacity, string text)
		{
			// A null buffer or a capacity of 0 or less writes nothing, not even the terminator.
			if(buffer == IntPtr.Zero || capacity <= 0)
				return;
			text = text ?? "";
			// With capacity 4 and "hello", length is 3: "hel" is copied and the 0 goes at byte
			// offset 6.
			int length = Math.Min(text.Length, capacity - 1);
			Marshal.Copy(text.ToCharArray(), 0, buffer, length);
			Marshal.WriteInt16(buffer, length * 2, 0);
		}

		/// <summary>
		/// Starts "exe;working folder" under the soft debugger and stops at the first line of Main.
		/// Returns a RunState: 0 SUCCESS, 1 NotExecutable, 2 NotDebugLibrary.
		/// </summary>
		private static int myRun(string text)
		{
			// Any earlier debuggee is ended first, silently, so only one VM exists at a time.
			myKill(false);
			// "C:\a\p.exe;C:\w" gives exe "C:\a\p.exe" and folder "C:\w"; with no ';' (or one at
			// index 0) the whole text is the exe and the folder is its directory.
			int split = text.IndexOf(';');
			string exe = split > 0 ? text.Substring(0, split) : text;
			string folder = split > 0 ? text.Substring(split + 1) : Path.GetDirectoryName(Path.GetFullPath(exe));
			// A missing file or a file that fails the managed-program test returns 1,
			// NotExecutable.
			if(!File.Exists(exe) || !myIsProgram(exe))
				return 1;
			string pdb = Path.ChangeExtension(exe, ".pdb");
			// Debug symbols are required: either p.exe.mdb next to the file or p.pdb replacing its
			// extension, else 2, NotDebugLibrary.
			if(!File.Exists(exe + ".mdb") && !File.Exists(pdb))
				return 2;
			// --debug makes mono use the symbols checked above.
			ProcessStartInfo info = new ProcessStartInfo("mono", "--debug \"" + Path.GetFullPath(exe) + "\"");
			info.WorkingDirectory = folder;
			info.UseShellExecute = false;
			myVm = VirtualMachineManager.Launch(info, new LaunchOptions());
			myLoadRequest = myVm.CreateAssemblyLoadRequest();
			myLoadRequest.Enable();
			// Exception events are asked for on any exception type, uncaught ones only.
			myVm.CreateExceptionRequest(null, false, true).Enable();
			// Breakpoints set before this run get requests in the new VM, or type-load waits when
			// their file's types are not loaded yet.
			foreach(Bp bp in myBreakpoints.Values)
				myBind(bp);
			myWait(null);
			// If the process ended before reaching Main, myVm is null here and the run reports 1.
			return myVm != null && myStopped ? 0 : 1;
		}
		/// <summary>A managed image that is not a DLL.</summary>
		private static bool myIsProgram(string exe)
		{
			try
			{
				System.Reflection.AssemblyName.GetAssemblyName(exe);
				using(BinaryReader r = new BinaryReader(File.OpenRead(exe)))
				{
					// The header offset is read from 0x3c, then the flags word 22 bytes past it;
					// the image is a program only when flag 0x2000 is clear. Any read or parse
					// failure below means false.
					r.BaseStream.Position = 0x3c;
					r.BaseStream.Position = r.ReadInt32() + 22;
					return (r.ReadUInt16() & 0x2000) == 0;
				}
			}
			catch(Exception)
			{
				return false;
			}
		}
		/// <summary>Resumes the stopped debuggee and waits for the next stop or its end.</summary>
		private static void myContinue(StepEventRequest step)
		{
			if(myVm == null || !myStopped)
				return;
			// Cleared before Resume, so queries made while the debuggee runs see it as not
			// stopped.
			myStopped = false;
			myVm.Resume();
			myWait(step);
		}
		private static void myStep(StepDepth depth)
		{
			if(myVm == null || !myStopped)
				return;
			// Line-sized step on the thread of the current stop, so Into and Over both stop at the
			// next source line.
			StepEventRequest step = myVm.CreateStepRequest(myThread);
			step.Depth = depth;
			step.Size = StepSize.Line;
			step.Enable();
			myContinue(step);
			// If the process ended during the step, myEnd has already dropped the VM and the
			// request with it.
			if(myVm != null)
				step.Disable();
		}
		/// <summary>
		/// Takes event sets until the debuggee stops at Main, a breakpoint or the step, or ends.
		/// </summary>
		private static void myWait(StepEventRequest step)
		{
			while(true)
			{
				EventSet set = myVm.GetNextEventSet();
				// A set that suspended the debuggee must be resumed unless it turns into a stop; a
				// set with SuspendPolicy None needs no resume.
				bool resume = set.SuspendPolicy != SuspendPolicy.None;
				foreach(Event e in set.Events)
				{
					switch(e.EventType)
					{
						case EventType.VMStart:
							resume = true;
							break;
						case EventType.VMDeath:
							// After death no resume is sent; the loop waits for the disconnect
							// that follows.
							resume = false;
							break;
						case EventType.VMDisconnect:
							// Disconnect is the end of the process: state is reset, the caller is
							// notified, and myWait returns with myStopped false.
							myEnd(true);
							return;
						case EventType.AssemblyLoad:
							MethodMirror main = ((AssemblyLoadEvent)e).Assembly.EntryPoint;
							// Only the first assembly with an entry point sets the Main
							// breakpoint, and the load request is turned off after that.
							if(main != null && myMainRequest == null)
							{
								myMainRequest = myVm.CreateBreakpointRequest(main.Locations[0]);
								myMainRequest.Enable();
								myLoadRequest.Disable();
							}
							break;
						case EventType.TypeLoad:
							// Each breakpoint still unbound tries the newly loaded type;
							// myBind(bp, type) matches file and line, so types of other files add
							// nothing.
							foreach(Bp bp in myBreakpoints.Values)
								if(bp.Requests.Count == 0)
									myBind(bp, ((TypeLoadEvent)e).Type);
							break;
						case EventType.Breakpoint:
						case EventType.Step:
							// The Main breakpoint stops the program once and is disabled at once.
							if(e.Request == myMainRequest)
								myMainRequest.Disable();
							// A breakpoint removed after its event was queued is disabled and does
							// not stop; the step request passed in stops whether or not it is
							// still enabled.
							if(e.Request == myMainRequest || e.Request == step || e.Request.Enabled)
							{
								myThread = e.Thread;
								myStopped = true;
							}
							break;
						case EventType.Exception:
							// The debuggee is marked stopped during the callback so frame and
							// chain queries work from within cordbg_exception; then it is resumed
							// and the wait goes on.
							myThread = e.Thread;
							myStopped = true;
							cordbg_exception(myAdd(new Val(((ExceptionEvent)e).Exception, null)));
							myStopped = false;
							resume = true;
							break;
					}
				}
				// A stop returns with the debuggee suspended; no Resume is sent for the set.
				if(myStopped)
					return;
				if(resume)
					myVm.Resume();
			}
		}
		/// <summary>Forgets the ended process; its handles and bindings go with it.</summary>
		private static void myEnd(bool notify)
		{
			try
			{
				// Up to 5 s for the process to exit; failures here are ignored so the state below
				// is always reset.
				myVm.Process.WaitForExit(5000);
			}
			catch(Exception)
			{
			}
			myVm = null;
			myThread = null;
			myStopped = false;
			myMainRequest = null;
			// Handles and type tokens refer to mirrors of the ended VM, so all of them become
			// invalid here.
			myHandles.Clear();
			myTypes.Clear();
			myTypeIds.Clear();
			// The breakpoint table stays; only its bindings to this VM are dropped.
			foreach(Bp bp in myBreakpoints.Values)
			{
				bp.Requests.Clear();
				bp.TypeLoad = null;
			}
			if(notify)
				cordbg_exit();
		}
		private static void myKill(bool notify)
		{
			if(myVm == null)
				return;
			try
			{
				myVm.Process.Kill();
				// Event sets are drained, up to 5 s apart, until the disconnect arrives or none
				// comes.
				for(EventSet set = myVm.GetNextEventSet(5000); set != null; set = myVm.GetNextEventSet(5000))
					if(Array.Exists(set.Events, e => e.EventType == EventType.VMDisconnect))
						break;
			}
			catch(Exception)
			{
			}
			myEnd(notify);
		}
		private static StackFrame myTopFrame()
		{
			if(myVm == null || !myStopped)
				return null;
			StackFrame[] frames = myThread.GetFrames();
			// Frame 0 is the innermost frame, where the debuggee stopped.
			return frames.Length > 0 ? frames[0] : null;
		}
		/// <summary>The file and the 1-based start and end of the current statement.</summary>
		private static bool myGetSource(IntPtr buffer, int length, out int startLine, out int startColumn, out int endLine, out int endColumn)
		{
			// All four outputs are 0 whenever false is returned.
			startLine = startColumn = endLine = endColumn = 0;
			try
			{
				StackFrame frame = myTopFrame();
				if(frame == null)
					return false;
				Location loc = frame.Location;
				myWrite(buffer, length, loc.SourceFile);
				startLine = loc.LineNumber;
				// A negative column is reported as 0.
				startColumn = Math.Max(loc.ColumnNumber, 0);
				endLine = loc.EndLineNumber;
				endColumn = Math.Max(loc.EndColumnNumber, 0);
				// A line of 0 or less, or the hidden line, sets both lines to HiddenLine; a
				// missing end line becomes the start line with end column 0.
				if(startLine <= 0 || startLine == HiddenLine)
					startLine = endLine = HiddenLine;
				else if(endLine <= 0)
				{
					endLine = startLine;
					endColumn = 0;
				}
				return true;
			}
			catch(Exception e)
			{
				Console.Error.WriteLine("cordbg: " + e.Message);
				return false;
			}
		}

		/// <summary>"file:line" (1-based); bound now when its class is loaded, else when it loads.</summary>
		private static int myBreakpointSet(string text)
		{
			int split = text.LastIndexOf(':');
			Bp bp = new Bp();
			bp.File = Path.GetFullPath(text.Substring(0, split));
			bp.Line = int.Parse(text.Substring(split + 1));
			// The breakpoint is stored before binding, so it survives even without a running VM.
			int id = ++myNextBreakpoint;
			myBreakpoints.Add(id, bp);
			myBind(bp);
			return id;
		}
		private static void myBreakpointRemove(string text)
		{
			int id;
			Bp bp;
			// An unparsable or unknown id does nothing.
			if(!int.TryParse(text, out id) || !myBreakpoints.TryGetValue(id, out bp))
				return;
			myBreakpoints.Remove(id);
			// Without a VM there are no requests to turn off.
			if(myVm == null)
				return;
			foreach(BreakpointEventRequest request in bp.Requests)
				request.Disable();
			if(bp.TypeLoad != null)
				bp.TypeLoad.Disable();
		}
		/// <summary>Binds to the loaded types of the file, or waits for a type of it to load.</summary>
		private static void myBind(Bp bp)
		{
			if(myVm == null)
				return;
			// The lookup ignores case, as the path comparison in myBind(bp, type) does.
			foreach(TypeMirror type in myVm.GetTypesForSourceFile(bp.File, true))
				myBind(bp, type);
			// No loaded type has the line, so a type-load request filtered on this file waits; it
			// is made only once.
			if(bp.Requests.Count == 0 && bp.TypeLoad == null)
			{
				bp.TypeLoad = myVm.CreateTypeLoadRequest();
				bp.TypeLoad.SourceFileFilter = new string[] { bp.File };
				bp.TypeLoad.Enable();
			}
		}
		/// <summary>Breaks at the lowest IL offset of the line in each method of the type that has it.</summary>
		private static void myBind(Bp bp, TypeMirror type)
		{
			foreach(MethodMirror method in type.GetMethods())
			{
				Location best = null;
				// A line can map to several locations in a method; the lowest IL offset is its
				// first instruction.
				foreach(Location loc in method.Locations)
					if(loc.LineNumber == bp.Line && loc.SourceFile != null && string.Equals(Path.GetFullPath(loc.SourceFile), bp.File, StringComparison.OrdinalIgnoreCase)
						&& (best == null || loc.ILOffset < best.ILOffset))
						best = loc;
				if(best == null)
					continue;
				BreakpointEventRequest request = myVm.CreateBreakpointRequest(best);
				request.Enable();
				bp.Requests.Add(request);
			}
			// Once any method is bound, type-load waiting for this breakpoint ends.
			if(bp.Requests.Count > 0 && bp.TypeLoad != null)
			{
				bp.TypeLoad.Disable();
				bp.TypeLoad = null;
			}
		}

		private static void myStringGetContent(IntPtr handle, int allocsize, out int wrotesize, IntPtr buffer)
		{
			wrotesize = 0;
			try
			{
				string text = myGet<StringMirror>(handle).Value;
				myWrite(buffer, allocsize, text);
				// The count matches myWrite's truncation, e.g. 3 for "hello" in a buffer of 4.
				wrotesize = Math.Min(text.Length, allocsize - 1);
			}
			catch(Exception e)
			{
				Console.Error.WriteLine("cordbg: " + e.Message);
			}
		}
	}
}
