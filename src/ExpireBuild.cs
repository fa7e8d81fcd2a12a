/*
 * On start, shows the validating view, writes the build name into every title, and posts it to a
 * server. It then switches to the noConnection, invalid or valid view. A request error gives
 * noConnection, and an empty "valid" field in the JSON reply gives invalid. Otherwise the view is
 * valid, and any "expiration" value is shown in days.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

using Egg;

public class ExpireBuild : MonoBehaviour {
  public string build;

  public GameObject validating;
  public GameObject valid;
  public GameObject invalid;
  public GameObject noConnection;

  public Text[]     titles;
  public Text       days;

  IEnumerator Start() {
    validating.SetActive(true);
    valid.SetActive(false);
    invalid.SetActive(false);
    noConnection.SetActive(false);

    foreach (Text title in titles) {
      title.text = build;
    }

    var form = new WWWForm();
    form.AddField("ok", "ok");

    // The build name travels as a request header next to the form's own headers.
    var post = form.headers;
    post["build"] = build;

    var rawData = form.data;

    var www = new WWW("http://builds.example/timed/", rawData, post);

    yield return www;

    if (!string.IsNullOrEmpty(www.error)) {
      D.Err("auth ::: " + www.error + " " + www.text);

      validating.SetActive(false);
      noConnection.SetActive(true);
      yield break;
    }

    var response = JSON.Parse(www.text);

    // Only a missing or empty "valid" value counts as invalid; any other string passes.
    if (string.IsNullOrEmpty(response["valid"].Value)) {
      validating.SetActive(false);
      invalid.SetActive(true);
      yield break;
    }

    if (!string.IsNullOrEmpty(response["expiration"].Value)) {
      days.text = response["expiration"].Value;
    }

    validating.SetActive(false);
    valid.SetActive(true);
  }
}
