/*
 * Maps error codes to handlers that pause the failing ModelBuilder, show a popup above other
 * dialogs, and decide on close whether the request resumes or the game returns to the title scene.
 * Init registers each handler with ErrorHandlingManager and subscribes to SceneMediator's
 * process-complete event. Builders left behind by a return to title wait in willCleanupModelList
 * until that event releases them, so Init must run before any popup closes.
 */
using Engine.Common;
using Engine.Platform.Unity;
using Engine.Platform.Unity.Asset;
using Engine.Platform.Unity.NGUI.Dialog;
using Game;
using Game.Bacon.View;
using Game.Manager;
using LitJson;
using ModelSuite;
using SceneSuite;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ErrorEventHandler : Singleton<ErrorEventHandler> {
	/// <summary>
	/// Builders kept paused after a return to title; emptied by SceneProcessCompleteEvent.
	/// </summary>
	private List<ModelBuilder>		willCleanupModelList;

	private ErrorEventHandler()
	{
	}

	/// <summary>
	/// Runs when a scene process completes: re-enables the UI camera if builders are waiting, lets
	/// each non-null one process and terminate, then clears the list so each builder is released
	/// once.
	/// </summary>
	private void SceneProcessCompleteEvent()
	{
		if(0 < willCleanupModelList.Count) UICameraSet.ForceEnable();
		for(int i = willCleanupModelList.Count - 1; 0 <= i; i--)
		{
			if(null == willCleanupModelList[i]) continue;
			willCleanupModelList[i].processable = true;
			willCleanupModelList[i].terminatable = true;
		}
		willCleanupModelList.Clear();
	}

	/// <summary>
	/// Retryable failure: the builder is paused while the popup is open and resumes on close with
	/// terminatable untouched, so the same request continues. Depth 1000 lifts the popup above
	/// other dialogs and is reset to 0 on close.
	/// </summary>
	private void OnErrorNetwork(ModelBuilder builder)
	{
		builder.processable = false;
		DialogStack.instance.SetDepth(1000);
		DialogStack.instance.PushCommonPopup("Error", "ネットワークに接続できません。\n電波状況のよい場所でもう一度お試しください。", () => {
			DialogStack.instance.SetDepth(0);
			builder.processable = true;
		});
	}

	private void OnErrorConnection(ModelBuilder builder)
	{
		builder.processable = false;
		DialogStack.instance.SetDepth(1000);
		DialogStack.instance.PushCommonPopup("Error", "ゲームサーバに接続できません。\nしばらく待ってからもう一度お試しください。", () => {
			DialogStack.instance.SetDepth(0);
			builder.processable = true;
		});
	}

	/// <summary>
	/// Unrecoverable: on close the home model is dropped and the title scene loads, while the
	/// builder stays paused in willCleanupModelList until the scene process completes.
	/// </summary>
	private void OnErrorParse(ModelBuilder builder)
	{
		builder.processable = false;
		DialogStack.instance.SetDepth(1000);
		string detail = "";
		DialogStack.instance.PushCommonPopup("Error", "予期しないエラーが発生しました。タイトルに戻ります。" + detail, () => {
			DialogStack.instance.Pop(100);
			DialogStack.instance.SetDepth(0);
			GameInstance.instance.SetHomeModel(null);
			SceneMediator.GetInstance().Goto(new SceneId("/Game/Title"), false);
			LoadingView.instance.Cleanup();
			willCleanupModelList.Add(builder);
		});
	}

	/// <summary>
	/// Same return-to-title flow as OnErrorParse, but through PushEmptyPopup.
	/// </summary>
	private void OnErrorUnknown(ModelBuilder builder)
	{
		builder.processable = false;
		string detail = "";
		DialogStack.instance.SetDepth(1000);
		DialogStack.instance.PushEmptyPopup("Error", "予期しないエラーが発生しました。タイトルに戻ります。" + detail, () => {
			DialogStack.instance.Pop(100);
			DialogStack.instance.SetDepth(0);
			GameInstance.instance.SetHomeModel(null);
			SceneMediator.GetInstance().Goto(new SceneId("/Game/Title"), false);
			LoadingView.instance.Cleanup();
			willCleanupModelList.Add(builder);
		});
	}

	private void OnMaintenance(ModelBuilder builder)
	{
		builder.processable = false;
		DialogStack.instance.SetDepth(1000);
		string message = "";
		try
		{
			// Any exception here, such as a missing message key or a null json, falls back to a
			// fixed return-to-title text.
			message = builder.json["message"].ToString();
		}
		catch(Exception e)
		{
			Debug.LogWarning(e);
			message = "タイトルに戻ります。";
		}
		DialogStack.instance.PushEmptyPopup("メンテナンス", message, () => {
			DialogStack.instance.Pop(100);
			DialogStack.instance.SetDepth(0);
			GameInstance.instance.SetHomeModel(null);
			SceneMediator.GetInstance().Goto(new SceneId("/Game/Title"), false);
			LoadingView.instance.Cleanup();
			willCleanupModelList.Add(builder);
		});
	}

	/// <summary>
	/// Reports a completed handover and returns to title with the same cleanup as OnErrorParse.
	/// </summary>
	private void OnTransferredUser(ModelBuilder builder)
	{
		builder.processable = false;
		DialogStack.instance.SetDepth(1000);
		string detail = "";
		DialogStack.instance.PushCommonPopup("お知らせ", "引き継ぎが完了しています。\nタイトルに戻ります。" + detail, () => {
			DialogStack.instance.Pop(100);
			DialogStack.instance.SetDepth(0);
			GameInstance.instance.SetHomeModel(null);
			SceneMediator.GetInstance().Goto(new SceneId("/Game/Title"), false);
			LoadingView.instance.Cleanup();
			willCleanupModelList.Add(builder);
		});
	}

	/// <summary>
	/// Covers the whole 40000–49999 range: shows the server message with the status code appended
	/// as an inquiry code, and on close sets terminatable as well, so the builder can end rather
	/// than retry.
	/// </summary>
	private void OnError(ModelBuilder builder)
	{
		builder.processable = false;
		DialogStack.instance.SetDepth(1000);
		string text = "";
		try
		{
			text = builder.json["message"].ToString();
		}
		catch(Exception e)
		{
			Debug.LogWarning(e);
			text = "unknown error";
		}
		DialogStack.instance.PushCommonPopup("Error", text + "\n（お問い合わせコード：" + builder.model.GetMeta().statusCode + "）", () => {
			DialogStack.instance.SetDepth(0);
			builder.processable = true;
			builder.terminatable = true;
		});
	}

	private void OnErrorTimeout(ModelBuilder builder)
	{
		builder.processable = false;
		DialogStack.instance.SetDepth(1000);
		DialogStack.instance.PushCommonPopup("Error", "ゲームサーバからの応答がありません。\nしばらく待ってからもう一度お試しください。", () => {
			DialogStack.instance.SetDepth(0);
			builder.processable = true;
		});
	}

	/// <summary>
	/// Switches the client to the review servers, then restarts from the title scene.
	/// </summary>
	private void OnServerInfoReview(ModelBuilder builder)
	{
		builder.processable = false;
		DialogStack.instance.SetDepth(1000);
		DialogStack.instance.PushCommonPopup("お知らせ", "新しいゲームのバージョンで接続されています。\nレビュー環境に再接続します。", () => {
			ModelManager.ProductionPath = Constants.reviewURL;
			// Must precede the next two lines: rawAssetURL and bundleURL are computed from
			// assetURL on each read, so they now yield reviewAssetURL plus "Raw/" and
			// "Bundle/android/".
			Constants.assetURL = Constants.reviewAssetURL;
			AssetPool.instance.SetRawPath(Constants.rawAssetURL);
			AssetPool.instance.SetBundlePath(Constants.bundleURL);
			DialogStack.instance.SetDepth(0);
			GameInstance.instance.SetHomeModel(null);
			SceneMediator.GetInstance().Goto(new SceneId("/Game/Title"), false);
			LoadingView.instance.Cleanup();
			willCleanupModelList.Add(builder);
		});
	}

	/// <summary>
	/// The builder stays paused and no title transition happens; closing only opens the store page
	/// for Constants.applicationId.
	/// </summary>
	private void OnServerInfoUpdate(ModelBuilder builder)
	{
		builder.processable = false;
		DialogStack.instance.SetDepth(1000);
		DialogStack.instance.PushCommonPopup("お知らせ", "ゲームの新しいバージョンがあります。", () => {
			DialogStack.instance.Pop(100);
			DialogStack.instance.SetDepth(0);
			Application.OpenURL("market://details?id=" + Constants.applicationId);
		});
	}

	private void OnServerInfoUnknown(ModelBuilder builder)
	{
		builder.processable = false;
		DialogStack.instance.SetDepth(1000);
		string text = "";
		try
		{
			text = builder.json["message"].ToString();
		}
		catch(Exception e)
		{
			Debug.LogWarning(e);
			text = "unknown error";
		}
		DialogStack.instance.PushCommonPopup("Error", text, () => {
			DialogStack.instance.SetDepth(0);
			builder.processable = true;
			builder.terminatable = true;
		});
	}

	/// <summary>
	/// Unlike the other handlers, the builder is never paused and is released at once, so it can
	/// finish while the popup is still shown.
	/// </summary>
	private void OnErrorUUIDExisted(ModelBuilder builder)
	{
		Debug.Log("OnErrorUUIDExisted");
		builder.processable = true;
		builder.terminatable = true;
		string text = "予期しないエラーが発生しました。\n";
		DialogStack.instance.PushCommonPopup("Error", text, () => {
			DialogStack.instance.SetDepth(0);
		});
	}

	/// <summary>
	/// Treats this code as a usable reply: the raw response text is parsed again and the builder is
	/// built from its content member; failures are only logged.
	/// </summary>
	private void OnErrorUUIDNotExisted(ModelBuilder builder)
	{
		Debug.Log("OnErrorUUIDNotExisted");
		builder.processable = true;
		builder.terminatable = true;
		try
		{
			builder.json = JsonMapper.ToObject(builder.www.text);
			builder.BuildFromJson(builder.json["content"].ToJson());
		}
		catch(Exception e)
		{
			Debug.LogWarning(e);
		}
	}

	public void Init()
	{
		ErrorHandlingManager.AddErrorEvent(90001, OnErrorNetwork);
		ErrorHandlingManager.AddErrorEvent(90002, OnErrorConnection);
		ErrorHandlingManager.AddErrorEvent(90003, OnErrorParse);
		ErrorHandlingManager.AddErrorEvent(90000, OnErrorUnknown);
		ErrorHandlingManager.AddErrorEvent(20000, OnMaintenance);
		ErrorHandlingManager.AddErrorEvent(20001, OnTransferredUser);
		ErrorHandlingManager.AddErrorEventRange(40000, 49999, OnError);
		ErrorHandlingManager.AddErrorEvent(50000, OnErrorTimeout);
		ErrorHandlingManager.AddErrorEvent(30002, OnServerInfoReview);
		ErrorHandlingManager.AddErrorEvent(30001, OnServerInfoUpdate);
		ErrorHandlingManager.AddErrorEvent(30000, OnServerInfoUnknown);
		// 40005 and 40006 also lie inside the range given to OnError above.
		ErrorHandlingManager.AddErrorEvent(40005, OnErrorUUIDExisted);
		ErrorHandlingManager.AddErrorEvent(40006, OnErrorUUIDNotExisted);
		// SceneProcessCompleteEvent, subscribed below, reads this list, and the handlers' close
		// callbacks add to it.
		willCleanupModelList = new List<ModelBuilder>();
		SceneMediator.GetInstance().onProcessComplete.Add(SceneProcessCompleteEvent);
	}
}
