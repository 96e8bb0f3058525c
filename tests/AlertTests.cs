/*
 * Tests of the alert, loading and about views, driven by simulated time. Each test starts from
 * Stage.Reset, shows a view through Global or a hand-built controller, advances with Host.Frame or
 * Host.Run, and reads what Stage records, such as Alerts and LastAlert.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AlertTests {
	public AlertTests() { Stage.Reset(); }

	[Fact]
	public void ShowAlertViewIsGoneAfterASecond() {
		Global.ShowAlertView("title", "hello");
		Host.Frame();
		Assert.Equal("hello", Stage.LastAlert);
		// One simulated second is enough for the plain alert to close by itself. The alert with a
		// button is still open after three seconds in the next test.
		Host.Run(1f);
		Assert.Empty(Stage.Alerts);
	}

	[Fact]
	public void AlertWithButtonStaysUntilClosed() {
		GameObject alert = Global.ShowAlertViewWithButton("标题", "内容");
		Host.Run(3f);
		AlertViewController view = alert.GetComponent<AlertViewController>();
		Assert.Equal("标题", view.titleLabel.GetComponent<Text>().text);
		Assert.Equal("内容", view.msgLabel.GetComponent<Text>().text);
		view.close();
		Host.Frame();
		Assert.Empty(Stage.Alerts);
	}

	[Fact]
	public void LoadingViewShowsTitleAndMessage() {
		GameObject view = Global.ShowLoadingView("请稍候", "正在登录");
		Host.Run(3f);
		Assert.Equal("请稍候", view.GetComponent<AlertViewController>().titleLabel.GetComponent<Text>().text);
		Assert.Equal("正在登录", Stage.LastAlert);
		// SetupMsg replaces the message of a loading view that is already shown, and LastAlert
		// follows the change at once.
		view.GetComponent<AlertViewController>().SetupMsg("正在加载");
		Assert.Equal("正在加载", Stage.LastAlert);
	}

	[Fact]
	public void AboutCyclesItsImagesAndWraps() {
		AboutController about = Stage.Add<AboutController>("About");
		about.content = Stage.Add<Image>("content").gameObject;
		about.imgs = new[] { Stage.Sprite("a"), Stage.Sprite("b"), Stage.Sprite("c") };
		Host.Frame();
		Image image = about.content.GetComponent<Image>();
		Assert.Equal("a", image.sprite.name);
		// Starting from a, two calls step to b and then c, and a third call wraps back to a.
		about.next();
		about.next();
		Assert.Equal("c", image.sprite.name);
		about.next();
		Assert.Equal("a", image.sprite.name);
	}
}
