/*
 * Builds one numbered row of a radio link test result, turning a reception rate into an error-rate
 * string and stamping the current local time.
 */
using System;

class rfl_result
{
    /// <summary>
    /// Shared by all instances; each numbered constructor pre-increments it, so IDs run 1, 2, 3
    /// after a reset.
    /// </summary>
    private static int lastID;

    public int _id;
    public string _dt;
    public string _rssilocal;
    public string _rssiremote;
    public string _status;
    public string _per;
    public string _data;

    public rfl_result(string status, uint prr)
    {
        // The error rate is 100 minus prr, so prr 97 gives "3%". In uint arithmetic, prr above 100
        // wraps in an unchecked context, so 101 gives "4294967295%".
        uint tmp = 100 - prr;
        _id = ++lastID;
        _rssilocal = "";
        _rssiremote = "";
        _data = "";
        _status = status;
        _per = tmp.ToString() + "%";
        _dt = DateTime.Now.ToString();
    }

    public rfl_result(string rLocal, string rRemote, string status, uint prr, string payload)
    {
        uint tmp = 100 - prr;
        _id = ++lastID;
        _rssilocal = rLocal;
        _rssiremote = rRemote;
        _data = payload;
        _status = status;
        _per = tmp.ToString() + "%";
        _dt = DateTime.Now.ToString();
    }

    /// <summary>
    /// Resets the shared counter to zero, so the next numbered result gets ID 1; this instance
    /// keeps ID 0 and empty fields.
    /// </summary>
    public rfl_result()
    {
        lastID = 0;
        _dt = "";
        _rssilocal = "";
        _rssiremote = "";
        _data = "";
        _status = "";
        _per = "";
    }

    // Getters

    public int ID
    {
        get { return _id; }
    }

    public string DT
    {
        get { return _dt; }
        set { _dt = value; }
    }

    public string RSSI_Local
    {
        get { return _rssilocal; }
        set { _rssilocal = value; }
    }

    public string RSSI_Remote
    {
        get { return _rssiremote; }
        set { _rssiremote = value; }
    }

    public string Status
    {
        get { return _status; }
        set { _status = value; }
    }

    public string PER
    {
        get { return _per; }
    }

    public string Data
    {
        get { return _data; }
        set { _data = value; }
    }
} //END Class rfl_result
