using JsonFx.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class Protocol_Check
{
    public int ret;
    public int ats;
}

public class Protocol_GetTimeError
{
    public int nowts;
}

public class Protocol_Jewelry
{
    public int jewel;
}

public class Protocol_GetAnimal
{
    public int ano;
    public int upg;
    public int jewel;
}

public class Protocol_CloverSend
{
    public int fp;
    public int clover;
    public int sent;
}

public class Protocol_user
{
    public int coin;
    public int jewel;
    public int lev;
    public int exp;
    public int blev;
    public int clover;
    public int cloverts;
    public int fp;
    public int scnt;
    public int msgcnt;
    public int mlev;
    public long dmtype;
    public int dmts;
    public long dmcount;
    public int f1;
    public int f2;
    public int f3;
    public int f4;
    public int f5;
    public int f6;
    public int f7;
    public int f8;
    public int f9;
    public int f10;
    public int wreward;
    public int djspin;
    public int mpage;
    public int mpiece;
    public int mts;
    public int mprog;
    public int spoint;
    public int freview;
    public int dreward;
    public int maxrecordcnt;
    public int baccount;
    public int changeweek;
    public int fscore1;
    public int fscore2;
    public int fscore3;
    public int refresh_vf;
    public int dplaycnt;
    public int bossslot;
    public int bblev;
    public int bosskeycnt;
    public int bossnumcnt;
    public int bossatk;
    public int freebosskeyts;
    public int bosshp;
    public List<Protocol_BossMonsterList_> bossdata;
    public List<Protocol_CollectionEventStatus> ceventstatus;
    public List<Protocol_CollectionEventProperty> ceventproperty;
    public List<Protocol_AnimalList_> data;
}

public class CommandManager : MonoBehaviour
{
    public enum CommandResult { RESULT_SUCCESS = 1 }
    public static CommandManager instanse;
    private bool commend_receive_start;
    private bool commend_receive_end;

    private List<Command> commandList = new List<Command>();
    private static RijndaelManaged RijndaelCipher = new RijndaelManaged();
    public static bool _networkErrorRetry = true;
    private byte[] Passwordbytes;
    private int encryptStringTime;
    private void Awake()
    {
        instanse = this;
        string pass = "KEY_1";
        if (Global._change_pass > 0)
        {
            pass = "KEY_2";
        }
        pass = pass.Insert(0, "__KEY_");
        pass = pass.Insert(0, "PH_");

        RijndaelCipher.BlockSize = 128;
        RijndaelCipher.KeySize = 128;
        RijndaelCipher.Mode = CipherMode.CBC;
        RijndaelCipher.Padding = PaddingMode.Zeros;
        pass = pass.Insert(0, "PH");

        this.Passwordbytes = Encoding.ASCII.GetBytes(pass);
        for (int i = 0; i < this.Passwordbytes.Length; i++)
        {
            this.Passwordbytes[i] = (byte)((byte)this.Passwordbytes[i] ^ 38);
        }
    }
    private IEnumerator Start()
    {
        while (true)
        {
            if (commandList.Count > 0)
            {
                Command co = commandList[0];
                if (DataManager._instance._myProfile._memberNo <= 0)
                {
                    OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
                    continue;
                }
                WWWForm post = new WWWForm();
                post.AddField("q", EncryptString(co.data));
                if (co.request == "join_20140923.php")
                {
                    post.AddField("n", DataManager._instance._myProfile._displayName);
                }
                WWW www = new WWW(Global.gameServerAddress + co.request, post);
                yield return www;
                if (www.error != null)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (www.error != null)
                        {
                            Global.Log(" GS error " + co.request + "   " + www.error + " " + Global.GetTime() % 360);
                            yield return new WaitForSeconds(1);//延时1秒
                            post = new WWWForm();
                            post.AddField("q", EncryptString(co.data));
                            if (co.request == "join_20140923.php")
                            {
                                post.AddField("n", DataManager._instance._myProfile._displayName);
                            }
                            www = new WWW(Global.gameServerAddress + co.request, post);
                            yield return www;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                if (www.error != null)
                {
                    OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
                    continue;
                }
                string SREstring = www.text;
                SREstring = DecryptString(SREstring);
                Protocol_Check re = null;
                try
                {
                    re = JsonReader.Deserialize<Protocol_Check>(SREstring);
                }
                catch (Exception e)
                {
                    Global.Log(" GS Json error " + co.request + "  " + SREstring + " " + e.Message);
                }
                if (re != null)
                {
                    if (re.ret != 1 && re.ret != -10)
                    {
                        Global.Log(" GS error " + co.request + " result " + re.ret);
                    }
                    if (co.request == "gettime.php")
                    {
                        re.ats = encryptStringTime;
                    }
                    if (re.ret == -99)
                    {
                        Protocol_GetTimeError gt = JsonReader.Deserialize<Protocol_GetTimeError>(SREstring);
                        Global.ResetTime(gt.nowts);
                        yield return new WaitForSeconds(1);//延时1秒
                        continue;
                    }
                    else if (re.ret == 1 || re.ret == -10)
                    {
                        if (encryptStringTime == re.ats)
                        {
                            yield return StartCoroutine(co.callback(re.ret, SREstring));
                        }
                        else
                        {
                            OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
                            continue;
                        }
                    }
                    else if (re.ret == -21)
                    {
                        OpenPopupAbuseError(EString.eMessageBoxAbuse);
                    }
                    else if (re.ret == -22 && co.request == "startgame_boss.php")
                    {
                        yield return StartCoroutine(co.callback(re.ret, SREstring));
                    }
                    else if (re.ret == -23 && co.request == "buyfreebosskey.php")
                    {
                        yield return StartCoroutine(co.callback(re.ret, SREstring));
                    }
                    else
                    {
                        OpenPopupNetworkError(EString.eMessageBox_ErrorNetwork);
                        continue;
                    }
                }
                if (co.loadUI)
                {
                    DataManager._instance.HideLoading();
                }

                if (commandList.Count > 0)
                {
                    commandList.RemoveAt(0);
                }
                UICamera.UnlockInput();
            }

            yield return null;

        }

    }
    static public void ReBoot()
    {
        Application.LoadLevel("Load");
        if (M_UIManager._instance != null)
        {
            DestroyImmediate(M_UIManager._instance._root.gameObject);
            M_UIManager._instance = null;
        }
        if (TopUIManager.instance != null)
        {
            DestroyImmediate(TopUIManager.instance._menuUIRoot.gameObject);
        }
        TopUIManager.instance = null;
        DestroyImmediate(DataManager._instance);
        DataManager._instance = null;
        Global.instanse.refleshClovering = false;
        PopupBase.sDepthCount = 0;
    }
    public void OpenPopupAbuseError(EString in_info = EString.eMessageBoxAbuse)
    {
        UICamera.ResetLockInput();
        commandList.Clear();
        if (PopupError._show)
            return;

        GameObject gamePopObj = Resources.Load("Prefab/UIRootError") as GameObject;
        GameObject topMessage = Instantiate(gamePopObj) as GameObject;
        if (Global._baccount > 0)
        {
            topMessage.GetComponent<PopupError>().errorCode = in_info;
            topMessage.GetComponent<PopupError>()._abuseError = true;
        }
        else
        {
            topMessage.GetComponent<PopupError>().errorCode = in_info;
        }




    }
    public void OpenPopupNetworkError(EString in_info = EString.eMessageBox_ErrorNetwork)
    {
        UICamera.ResetLockInput();
        commandList.Clear();
        if (PopupError._show)
            return;

        GameObject gamePopObj = Resources.Load("Prefab/UIRootError") as GameObject;
        GameObject topMessage = Instantiate(gamePopObj) as GameObject;
        topMessage.GetComponent<PopupError>().errorCode = in_info;
    }
    public static bool CheckJson<T>(string in_text)
    {
        try
        {
            JsonReader.Deserialize<T>(in_text);
        }
        catch (Exception)
        {
            PlayerPrefs.SetString("_errorM_", in_text);
            PlayerPrefs.Save();
            instanse.OpenPopupNetworkError();
            return true;
        }
        return false;
    }
    public void OpenPopupNetworkErrorRetry()
    {
        _networkErrorRetry = true;
        PopupMessage p = TopUIManager.instance.OpenPopupMessage("INFO", Global.instanse.GetString(EString.eMessageBox_ErrorNetworkRetry), BoxType.eImageText_OK, "Error", false, false);
        p.receiveObj = gameObject;
        p.functionYes = "NetworkErrorRetryYes";
        p.functionClose = "NetworkErrorRetryClose";
    }
    private void NetworkErrorRetryYes()
    {
        _networkErrorRetry = false;
    }
    private void NetworkErrorRetryClose()
    {
        ViewLoad._buttonStart = true;
        ReBoot();
    }
    private string DecryptString(string InputText)
    {
        byte[] ByteArrayToDecrypt = Convert.FromBase64String(InputText);
        byte[] password = new byte[this.Passwordbytes.Length];
        for (int i = 0; i < this.Passwordbytes.Length; i++)
        {
            password[i] = (byte)((byte)this.Passwordbytes[i] ^ 38);
        }
        ICryptoTransform Decryptor = RijndaelCipher.CreateDecryptor(password, password);

        // 復号したデータを格納するためのストリーム
        MemoryStream msDecrypt = new MemoryStream(ByteArrayToDecrypt);
        CryptoStream csDecrypt = new CryptoStream(msDecrypt, Decryptor, CryptoStreamMode.Read);

        byte[] ResultsByteArray = new byte[ByteArrayToDecrypt.Length];
        int DecryptCount = csDecrypt.Read(ResultsByteArray, 0, ResultsByteArray.Length);
        msDecrypt.Close();
        csDecrypt.Close();

        return Encoding.ASCII.GetString(ResultsByteArray, 0, DecryptCount);
    }
    private string EncryptString(string InputText)
    {

        encryptStringTime = Global.GetTime();
        InputText = encryptStringTime + "," + DataManager._instance._ticket + "," + DataManager._instance._myProfile._memberNo + InputText;
        byte[] ByteArrayToEncrypt = Encoding.ASCII.GetBytes(InputText);
        byte[] password = new byte[this.Passwordbytes.Length];
        for (int i = 0; i < this.Passwordbytes.Length; i++)
        {
            password[i] = (byte)((byte)this.Passwordbytes[i] ^ 38);
        }
        ICryptoTransform Encryptor = RijndaelCipher.CreateEncryptor(password, password);

        // 暗号化したデータを格納するためのストリーム
        MemoryStream msEncrypt = new MemoryStream();
        CryptoStream csEncrypt = new CryptoStream(msEncrypt, Encryptor, CryptoStreamMode.Write);

        // 暗号化処理を行います。
        csEncrypt.Write(ByteArrayToEncrypt, 0, ByteArrayToEncrypt.Length);
        csEncrypt.FlushFinalBlock();

        // バイト配列データ
        byte[] ResultsByteArray = msEncrypt.ToArray();
        msEncrypt.Close();
        csEncrypt.Close();

        string SResult = Convert.ToBase64String(ResultsByteArray);
        // 文字列の+部分を置き換え
        SResult = SResult.Replace('+', '_');

        return SResult;
    }
    public void AddCommend(string in_command, string in_data, CommandDelegate in_callback, bool in_showLoadUI = true)
    {
        UICamera.LockInput();
        Command c = new Command();
        c.loadUI = in_showLoadUI;
        c.callback = in_callback;
        c.data = in_data;
        c.request = in_command;
        commandList.Add(c);
        if (c.loadUI)
        {
            DataManager._instance.ShowLoading(1f);
        }
    }
}
