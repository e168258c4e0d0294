using System;
using System.Web;
using com.obrivia;
using com.obrivia.ids;

namespace example
{
	/// <summary>
	/// The interface jobs of the example (command set 4): a timer, a message box, a confirm and an
	/// input box, an error, a command that the USER role hides, and the files form (uploads and
	/// blob downloads). Confirm and input box get their answer through RD3 (msgcfr).
	/// </summary>
	public partial class App
	{
		public const int FRM_FILES = 30;
		public const int CMS_WEB = 4;
		public const int CMD_MESSAGE = 30;
		public const int CMD_CONFIRM = 31;
		public const int CMD_INPUT = 32;
		public const int CMD_ERROR = 33;
		public const int CMD_ADMIN = 34;
		public const int CMD_FILES = 35;
		public const int TIM_CLOCK = 1;

		/// <summary>The ticks of the clock timer in this session.</summary>
		public int ClockTicks;

		private void InitWeb()
		{
			ACommand cms = AddCommandSet(CMS_WEB, "3C1F7A52-6E0B-4D2B-9E51-0F4B8D2A1C40", "ToolsMenu", "Tools", "Messages, errors and files", 8); // and 36-37 (InitWebServices, WebServices.cs)
			AddCommand(cms, CMD_MESSAGE, "3C1F7A52-6E0B-4D2B-9E51-0F4B8D2A1C41", "MESSAGE", "Message", "Shows a message box");
			AddCommand(cms, CMD_CONFIRM, "3C1F7A52-6E0B-4D2B-9E51-0F4B8D2A1C42", "CONFIRM", "Confirm", "Asks for a confirmation");
			AddCommand(cms, CMD_INPUT, "3C1F7A52-6E0B-4D2B-9E51-0F4B8D2A1C43", "INPUT", "Input box", "Asks for a name");
			AddCommand(cms, CMD_ERROR, "3C1F7A52-6E0B-4D2B-9E51-0F4B8D2A1C44", "ERROR", "Error", "Raises an error");
			AddCommand(cms, CMD_ADMIN, "3C1F7A52-6E0B-4D2B-9E51-0F4B8D2A1C45", "ADMIN", "Administration", "Administrators only");
			AddCommand(cms, CMD_FILES, "3C1F7A52-6E0B-4D2B-9E51-0F4B8D2A1C46", "FILES", "Files", "Opens the files form");

			// The USER role hides (and disables) the administration command.
			ARole user = RolObj.iRoles[0];
			user.SetItemCount(1);
			user.SetItem(1, Glb.RTCFORM_MAINFRM, "", CMD_ADMIN, Glb.ROI_COMMAND, 0);

			// The clock: an application timer ticking every minute.
			ATimer t = new ATimer();
			t.Index = TIM_CLOCK;
			t.Code = "Clock";
			t.iGuid = "3C1F7A52-6E0B-4D2B-9E51-0F4B8D2A1C47";
			t.Interval = 60;
			t.InitialEnabled = true;
			TimerObj.Timers[TIM_CLOCK] = t;
			TimerObj.ActivateTimers(0, true);
		}

		private void WebCmdClick(int CmdIdx)
		{
			IDVariant answer;
			switch (CmdIdx)
			{
				case CMD_MESSAGE:
					set_AlertMessage(new IDVariant("Hello from the example"));
					break;
				case CMD_CONFIRM:
					answer = MessageConfirmEx(new IDVariant("Do you confirm?"));
					if (answer.Type != Glb.VAR_EMPTY)
						set_AlertMessage(new IDVariant(answer.booleanValue() ? "Confirmed" : "Not confirmed"));
					break;
				case CMD_INPUT:
					answer = InputBox(new IDVariant("Your name?"));
					if (answer.Type != Glb.VAR_EMPTY)
						set_AlertMessage(new IDVariant("Hello, " + answer.stringValue()));
					break;
				case CMD_ERROR:
					throw new InvalidOperationException("The error command failed on purpose");
				case CMD_ADMIN:
					set_AlertMessage(new IDVariant("Administration"));
					break;
				case CMD_FILES:
					Show(FRM_FILES, Glb.FRM_MAIN);
					break;
			}
		}

		/// <summary>
		/// The MIME type of a file extension (the runtime asks the application: blob fields,
		/// downloads); unknown extensions are application/octet-stream.
		/// </summary>
		public override string GetMimeType(string ext)
		{
			return MimeMapping.GetMimeMapping("file." + ext);
		}

		public override void TimerTickCB(int TimerIdx)
		{
			if (TimerIdx == TIM_CLOCK)
			{
				ClockTicks++;
				set_Caption(new IDVariant("Obrivia Example (" + ClockTicks + " min)"));
			}
			base.TimerTickCB(TimerIdx);
		}
	}
}
