/*
 * Describes one resource load request: a path, priority, version and optional cipher key, plus the
 * listeners waiting on its result. Callers can attach more completion and failure callbacks
 * through AddCallbacks. ResourceHolder, errorMessage and Progress are settable from outside, and
 * Complete reads the first two, so they have to be set before it is called. Complete judges
 * success from the holder and error state, notifies failure listeners only on failure, then hands
 * the holder to every completion listener either way and marks the command COMPLETE.
 */
using System;
using System.Collections.Generic;
using DynamicAtlas;
using UnityEngine;

public class LoadCommand
{
    /// <summary>
    /// Constructors set WAIT and Complete sets COMPLETE; DOWNLOADING is reached here only through
    /// the public Status setter.
    /// </summary>
    public enum LoadStatus
    {
        WAIT = 0,

        DOWNLOADING,

        COMPLETE
    }

    private LoadStatus status;

    /// <summary>
    /// Both callback lists may hold null entries, and Complete skips them rather than failing.
    /// </summary>
    private List<Action<ResourceHolder>> oncompletes = new List<Action<ResourceHolder>>();

    private List<Action<bool>> onfaileds = new List<Action<bool>>();

    /// <summary>
    /// Only the field's initial value; every constructor overwrites it.
    /// </summary>
    public ResourceLoader.PRIORITY priority = (ResourceLoader.PRIORITY)14;

    private string path;

    private int version;

    private string cipherKey;

    private ResourceHolder resource_holder;

    private float progress;

    public string errorMessage;

    public bool preSetFlag;

    public bool isStoreLocal;

    public int token;

    public LoadCommand(string path, Action<ResourceHolder> oncomplete, Action<bool> onfailed, ResourceLoader.PRIORITY priority, bool preset, bool isStoreLocal = false, int version = 1)
    {
        this.path = path;
        onfaileds.Add(onfailed);
        oncompletes.Add(oncomplete);
        this.priority = priority;
        this.version = version;
        preSetFlag = preset;
        this.isStoreLocal = isStoreLocal;
        status = LoadStatus.WAIT;
    }

    /// <summary>
    /// The two shorter constructors register no callbacks, so anyone who needs the result must call
    /// AddCallbacks before Complete runs.
    /// </summary>
    public LoadCommand(string path, ResourceLoader.PRIORITY priority, int version)
    {
        this.path = path;
        this.priority = priority;
        this.version = version;
        status = LoadStatus.WAIT;
    }

    public LoadCommand(string path, string encryptionKey, ResourceLoader.PRIORITY priority, int version = 1)
    {
        this.path = path;
        this.priority = priority;
        this.version = version;
        cipherKey = encryptionKey;
        status = LoadStatus.WAIT;
    }

    public void Complete(bool errorFlag = false)
    {
        // Success needs a holder with a non-null Resource, a null or empty errorMessage and no
        // errorFlag; if any one of these fails, the failure branch runs.
        if (resource_holder != null && resource_holder.Resource != null && string.IsNullOrEmpty(errorMessage) && !errorFlag)
        {
            if (ResourceManager.IsLogEnable)
            {
                Debug.Log("[LoadCommand] Complete Load Path : " + Path + " " + priority);
            }
        }
        else
        {
            Debug.LogWarning("@@@ Complete failed " + path + " " + errorFlag + " " + ((!(resource_holder == null)) ? true : false) + " " + ((resource_holder != null && resource_holder.Resource != null) ? true : false) + " " + string.IsNullOrEmpty(errorMessage) + " " + errorMessage);
            foreach (Action<bool> onfailed in onfaileds)
            {
                if (onfailed != null)
                {
                    // Failure listeners receive true on every call made here.
                    onfailed(true);
                }
            }
        }

        // Completion listeners also run after a failure, possibly with a null holder, so they must
        // check what they receive.
        foreach (Action<ResourceHolder> oncomplete in oncompletes)
        {
            if (oncomplete != null)
            {
                oncomplete(resource_holder);
            }
        }

        // The status changes only after every callback has returned, so an exception thrown by a
        // callback leaves the status as it was.
        Status = LoadStatus.COMPLETE;
    }

    public LoadStatus Status
    {
        get
        {
            return status;
        }
        set
        {
            status = value;
        }
    }

    public string Path => path;

    public int Version => version;

    public string CipherKey => cipherKey;

    public ResourceHolder ResourceHolder
    {
        get
        {
            return resource_holder;
        }
        set
        {
            resource_holder = value;
        }
    }

    public float Progress
    {
        get
        {
            return progress;
        }
        set
        {
            progress = value;
        }
    }

    public void AddCallbacks(Action<ResourceHolder> oncomplete, Action<bool> onfailed)
    {
        oncompletes.Add(oncomplete);
        onfaileds.Add(onfailed);
    }

    /// <summary>
    /// Name of the text asset that holds the encrypted bundle bytes, e.g. "ui/atlas_android".
    /// </summary>
    public string GetSafeTextFilePath()
    {
        return path + "_" + "android";
    }

    public string GetBytesLengthAssetName()
    {
        // The suffix differs from GetSafeTextFilePath: "ui/atlas" gives "ui/atlasLength_android",
        // with no underscore before Length.
        return path + "Length_" + "android";
    }
}
