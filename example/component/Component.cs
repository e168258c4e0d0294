using System;
using com.obrivia;
using com.obrivia.ids;

namespace examplecomp
{
	/// <summary>
	/// The example's component: a small application of its own that another application loads
	/// with CreateObjFromLibrary("examplecomp.dll", "ComponentForm"). The runtime takes the first
	/// WebEntryPoint subclass of the library for the component, creates it with one argument,
	/// attaches it to its owner (whose handlers and in-memory database it joins) and calls InitApp.
	/// </summary>
	[Serializable]
	public class Component : WebEntryPoint
	{
		public Component(object Owner)
		{
			IDVer = "21.5.8300";
			iParamsObj = new Params();
			ParamsObj().MAX_FORMS = 5;
			ParamsObj().MAX_COMMAND_SETS = 1;
			ParamsObj().MAX_COMMANDS = 1;
			ParamsObj().MAX_INDICATORS = 1;
			ParamsObj().MAX_TIMERS = 1;
			RTCObj = new RTCEngine();
			RTCObj.MainFrm = this;
			ErrObj = new ErrorHandler(this);
			ErrObj.Init();
			CmdObj = new CmdHandler(this);
			IndObj = new IndHandler(this);
			TimerObj = new TimerHandler(this);
			RolObj = new Roles(this);
			IwImdb = new ImdbInit(this);
			IMDB = IwImdb.IMDB;
			IMDB.set_DBSize(0);
		}

		/// <summary>The number of times the component was started (InitApp).</summary>
		public int Starts;

		public void InitApp()
		{
			Starts++;
		}
	}

	/// <summary>
	/// The component's form: its caption tells whose it is.
	/// </summary>
	[Serializable]
	public class ComponentForm : WebForm
	{
		public const int FRM_COMPONENT = 1;

		public ComponentForm()
		{
			FormIdx = FRM_COMPONENT;
			RTCGuid = "2E8C4B10-5D7A-4E3F-9C1B-6A0D8F2E7C01";
		}

		public override void Init(WebEntryPoint p, bool flMulti, bool flSubForm)
		{
			base.Init(p, flMulti, flSubForm);
			set_Caption(new IDVariant("Component form (" + p.GetType().FullName + ", started " + ((Component)p).Starts + ")"));
			Frames = new AFrame[1];
		}
	}
}
