// Stand-in for the Android permission plug-ins (AndroidPermissionsManager, AndroidRuntimePermissions): the user's answer is a host setting; requests are printed.
using System;
using System.Collections.Generic;
using UnityEngine;

/// Host side: how the user answers permission requests, and what the app has been granted.
public static class Permissions
{
    /// The user's answer to a request: Granted, Denied (for good: checks say Denied too), or ShouldAsk (dismissed).
    public static AndroidRuntimePermissions.Permission Answer = AndroidRuntimePermissions.Permission.Granted;
    public static readonly HashSet<string> Granted = new HashSet<string>();
    public static int SettingsOpened;

    /// Forgets what was granted and asked, and answers Granted again.
    public static void Reset()
    {
        Answer = AndroidRuntimePermissions.Permission.Granted;
        Granted.Clear();
        SettingsOpened = 0;
    }

    internal static AndroidRuntimePermissions.Permission Check(string permission)
    {
        if (Granted.Contains(permission)) return AndroidRuntimePermissions.Permission.Granted;
        return Answer == AndroidRuntimePermissions.Permission.Denied
            ? AndroidRuntimePermissions.Permission.Denied : AndroidRuntimePermissions.Permission.ShouldAsk;
    }

    internal static AndroidRuntimePermissions.Permission Request(string permission)
    {
        if (Granted.Contains(permission)) return AndroidRuntimePermissions.Permission.Granted;
        Debug.Log("Permission requested: " + permission + " -> " + Answer);
        if (Answer == AndroidRuntimePermissions.Permission.Granted) Granted.Add(permission);
        return Answer;
    }
}

public static class AndroidRuntimePermissions
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    public static Permission CheckPermission(string permission) => Permissions.Check(permission);

    public static Permission RequestPermission(string permission) => Permissions.Request(permission);

    public static void OpenSettings()
    {
        Permissions.SettingsOpened++;
        Debug.Log("AndroidRuntimePermissions: OpenSettings");
    }
}

public class AndroidPermissionCallback
{
    readonly Action<string> onGranted, onDenied;

    public AndroidPermissionCallback(Action<string> onGrantedCallback, Action<string> onDeniedCallback)
    {
        onGranted = onGrantedCallback;
        onDenied = onDeniedCallback;
    }

    public virtual void OnPermissionGranted(string permissionName) => onGranted?.Invoke(permissionName);
    public virtual void OnPermissionDenied(string permissionName) => onDenied?.Invoke(permissionName);
}

public static class AndroidPermissionsManager
{
    public static bool IsPermissionGranted(string permissionName) => Permissions.Granted.Contains(permissionName);

    /// Answers each permission at once, through the callback.
    public static void RequestPermission(string[] permissionNames, AndroidPermissionCallback callback)
    {
        foreach (string name in permissionNames)
        {
            if (Permissions.Request(name) == AndroidRuntimePermissions.Permission.Granted) callback.OnPermissionGranted(name);
            else callback.OnPermissionDenied(name);
        }
    }
}
