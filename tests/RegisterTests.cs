/*
 * Exercises registration, the verification code countdown and three-step password recovery, and
 * ends successful flows with a real login through LoginScript. Requests adds the server's printed
 * messages to the host log lines starting with "text="; tests expect it to stay 0 when validation
 * should stop a flow. Recovery holds the panel and its three step views, which RecoveryPanel wires
 * to each other before closing the panel once so the views start in their first state.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RegisterTests {
	public RegisterTests() { Stage.Reset(); }

	static InputField Field(string name, GameObject parent) { return Stage.Add<InputField>(name, parent); }

	static Button CodeButton(GameObject parent) {
		Button button = Stage.Add<Button>("getCode", parent);
		Stage.Add<Text>("Text", button.gameObject);
		return button;
	}

	static string Label(Button button) { return button.GetComponentInChildren<Text>().text; }

	static int Requests() { return GameServer.Server.Printed.Count + Host.Logs.Count(l => l.StartsWith("text=")); }

	/// <summary>Logs in through LoginScript as the login scene would.</summary>
	static void LogsIn(string phone, string password) {
		// The login runs on a stage reset with false; the account created or changed earlier in
		// the test must still be able to log in after it.
		Stage.Reset(false);
		LoginScript login = Stage.LoginScene();
		Host.Frame();
		login.username.text = phone;
		login.password.text = password;
		login.loginButtonDidClick();
		Stage.Wait(() => Stage.Scene == "main");
	}

	[Fact]
	public void RegisterWithTheSentCodeThenLogIn() {
		RegisterController register = Stage.Add<RegisterController>("register");
		register.loginPanel = Stage.Obj("loginPanel");
		register.registerPanel = Stage.Obj("registerPanel");
		register.registerPanel.SetActive(false);
		register.getCodeButton = CodeButton(register.registerPanel).gameObject;
		register.phoneNumberLabel = Field("phone", register.registerPanel);
		register.passwordLabel = Field("password", register.registerPanel);
		register.codeLabel = Field("code", register.registerPanel);
		Host.Frame();
		// With the register panel hidden and the fields empty, neither call sends anything, even
		// after half a second.
		register.GetPhoneCode();
		register.Register();
		Host.Run(0.5f);
		Assert.Equal(0, Requests());

		register.SwitchState();
		Assert.True(register.registerPanel.activeSelf && !register.loginPanel.activeSelf);
		Button button = register.getCodeButton.GetComponent<Button>();
		register.phoneNumberLabel.text = "13900000009";
		register.GetPhoneCode();
		// The countdown starts once the code request is answered, disabling the button and showing
		// a wait label.
		Stage.Wait(() => !button.interactable);
		Assert.StartsWith("请等待", Label(button));
		register.passwordLabel.text = "secret9";
		// LastCode gives the most recently sent code, so registration uses the real one.
		register.codeLabel.text = Stage.LastCode();
		register.Register();
		Assert.Equal("注册成功,快去登录吧", Stage.AlertShown());
		// After the 60 s countdown ends, the button is enabled again with its original label.
		Host.Run(61f);
		Assert.True(button.interactable);
		Assert.Equal("发送验证码", Label(button));

		register.SwitchState();
		Assert.True(register.loginPanel.activeSelf && !register.registerPanel.activeSelf);
		// Switching back to login clears all three fields.
		Assert.Equal("", register.phoneNumberLabel.text + register.passwordLabel.text + register.codeLabel.text);
		LogsIn("13900000009", "secret9");
	}

	[Fact]
	public void CountdownAndTheRegisteredNumberEndingTheLock() {
		RegisterController register = Stage.Add<RegisterController>("register");
		register.getCodeButton = CodeButton(null).gameObject;
		register.phoneNumberLabel = Field("phone", null);
		register.passwordLabel = Field("password", null);
		register.codeLabel = Field("code", null);
		Button button = register.getCodeButton.GetComponent<Button>();
		register.phoneNumberLabel.text = "13900000008";
		register.GetPhoneCode();
		Stage.Wait(() => !button.interactable);
		Assert.Equal("请等待60秒", Label(button));
		// The label counts down one second at a time from 60, so 10 s of game time leaves 50.
		Host.Run(10f);
		Assert.Equal("请等待50秒", Label(button));
		register.passwordLabel.text = "secret8";
		register.codeLabel.text = Stage.LastCode();
		register.Register();
		Stage.Wait(() => Stage.Alerts.Length == 1);
		Assert.False(button.interactable);
		// Registering the now-registered number again ends the countdown at once and restores the
		// button; after the first Register, it was still running.
		register.Register();
		Stage.Wait(() => button.interactable);
		Assert.Equal("发送验证码", Label(button));

		register.phoneNumberLabel.text = "13800000000";
		// A code request for a registered number is refused, so no countdown starts.
		register.GetPhoneCode();
		Stage.Wait(() => Host.Logs.Contains("该手机号已注册")); // the code request's reply; alerts go after 1 s
		Assert.Equal("该手机号已注册", Stage.Alerts.Last().msg);
		Assert.True(button.interactable);
	}

	sealed class Recovery {
		public ForgetPasswordController panel;
		public ForgetPassword_InputAccount input;
		public ForgetPassword_CheckAccount check;
		public ForgetPassword_ResetPassword reset;
	}

	static Recovery RecoveryPanel() {
		Recovery r = new Recovery();
		r.panel = Stage.Add<ForgetPasswordController>("forgetPassword");
		// This is the help number shown when an account has no contact on file.
		r.panel.phoneNumber = "4000000000";
		r.input = Stage.Add<ForgetPassword_InputAccount>("inputAccount", r.panel.gameObject);
		r.check = Stage.Add<ForgetPassword_CheckAccount>("checkAccount", r.panel.gameObject);
		r.reset = Stage.Add<ForgetPassword_ResetPassword>("resetPassword", r.panel.gameObject);
		r.input.inputField = Field("account", r.input.gameObject);
		r.check.inputField = Field("code", r.check.gameObject);
		r.check.getCodeButton = CodeButton(r.check.gameObject);
		r.check.numberTextView = Stage.Add<Text>("number", r.check.gameObject);
		r.reset.inputField = Field("password", r.reset.gameObject);
		r.reset.msgLabel = Stage.Add<Text>("msg", r.reset.gameObject);
		r.input.forgetPassword = r.check.forgetPassword = r.reset.forgetPassword = r.panel.gameObject;
		r.panel.inputAccountView = r.input.gameObject;
		r.panel.checkAccountView = r.check.gameObject;
		r.panel.resetPasswordView = r.reset.gameObject;
		r.panel.Close();
		Host.Frame();
		return r;
	}

	[Fact]
	public void RecoverThePasswordInThreeStepsThenLogIn() {
		Recovery r = RecoveryPanel();
		r.input.inputField.text = "13800000000";
		r.input.NextStep();
		Stage.Wait(() => r.check.gameObject.activeSelf);
		Assert.Equal(" 账号验证: 13800000000", r.check.numberTextView.text);
		Assert.Equal("", r.input.inputField.text);
		r.check.GetCode();
		Stage.Wait(() => !r.check.getCodeButton.interactable);
		// Picks a code that is certain to differ from the sent one, so NextStep must fail.
		r.check.inputField.text = "000000" == Stage.LastCode() ? "111111" : "000000";
		r.check.NextStep();
		Assert.Equal("验证码错误", Stage.AlertShown());
		r.check.inputField.text = Stage.LastCode();
		r.check.NextStep();
		Stage.Wait(() => r.reset.gameObject.activeSelf);
		Assert.Equal(" 正在为\"13800000000\"重置密码", r.reset.msgLabel.text);
		// By the reset step, the code button is enabled again or no countdown is running.
		Assert.True(r.check.getCodeButton.interactable || !r.check.onCountDown);
		// The password has characters that are special in form bodies; logging in with it later
		// shows it was stored intact.
		r.reset.inputField.text = "n+w&p=%1";
		r.reset.Done();
		// Waits for an alert whose title label is set.
		Stage.Wait(() => Stage.Alerts.Any(a => a.titleLabel != null));
		Assert.Equal("密码重置成功,请使用新密码登录", Stage.AlertShown());
		AlertViewController alert = Stage.Alerts.Last();
		// OK closes the panel and leaves the first step showing.
		alert.okButton.GetComponent<Button>().onClick.Invoke();
		Assert.False(r.panel.gameObject.activeSelf);
		Assert.True(r.input.gameObject.activeSelf && !r.reset.gameObject.activeSelf);
		LogsIn("13800000000", "n+w&p=%1");
	}

	[Fact]
	public void EmptyOrBadInputsAlertAndSendNothing() {
		Recovery r = RecoveryPanel();
		r.input.NextStep();
		r.check.NextStep();
		// An empty, a 5-character and a 21-character password are each refused, so accepted
		// lengths run from 6 to 20.
		foreach (string password in new[] { "", "12345", "123456789012345678901" }) {
			r.reset.inputField.text = password;
			r.reset.Done();
		}
		Host.Frame();
		Assert.Equal(new[] { "账号不能为空", "验证码不能为空", "密码不能为空", "密码长度不能小于6位", "密码长度不能大于20位" },
			Stage.Alerts.Select(a => a.msgLabel.GetComponent<Text>().text));
		Assert.Equal(0, Requests());
	}

	[Fact]
	public void EmailOnlyGetsTheEmailCodeAndNoContactGetsHelp() {
		Recovery r = RecoveryPanel();
		// An account with only an e-mail gets its code by e-mail, and the server prints that
		// message.
		r.input.inputField.text = "mailuser";
		r.input.NextStep();
		Stage.Wait(() => r.check.gameObject.activeSelf);
		Assert.Equal(" 账号验证: mailuser@arapp.example", r.check.numberTextView.text);
		r.check.GetCode();
		Stage.Wait(() => !r.check.getCodeButton.interactable);
		Assert.StartsWith("E-mail to mailuser@arapp.example", GameServer.Server.Printed.Last());

		// Close returns to the first step; an account with no contact ends in an alert that
		// includes the panel's help number.
		r.panel.Close();
		r.input.inputField.text = "nobody";
		r.input.NextStep();
		Assert.Contains("4000000000", Stage.AlertShown());
		Assert.True(r.input.gameObject.activeSelf);
	}

	[Fact]
	public void NetworkErrorsAlertAndKeepTheStep() {
		Recovery r = RecoveryPanel();
		r.input.inputField.text = "13800000000";
		// With the account lookup down, an alert shows and the first step stays open.
		Stage.Offline(r.input.NextStep, nameof(Global.reset_getAccount_url));
		Assert.Equal("网络出现异常", Stage.AlertShown());
		Assert.True(r.input.gameObject.activeSelf);
		Host.Run(1.1f);
		// CheckAccount moves straight to the second step for a phone account, so the code and
		// check endpoints can then be run offline.
		r.panel.CheckAccount("13800000000", "13800000000", "phone");
		r.check.inputField.text = "123456";
		Stage.Offline(() => { r.check.GetCode(); r.check.NextStep(); }, nameof(Global.reset_phone_code_url), nameof(Global.reset_checkAccount_url));
		Assert.Equal(2, Stage.Alerts.Count(a => a.msg == "网络出现异常"));
		Assert.True(r.check.gameObject.activeSelf);
	}
}
