/*
 * Sends a machine model together with the spawning player's data and a network view ID. Serialise
 * starts from the stream the model builds, then appends owner, level, name, kills, and the
 * compressed spawn position and rotation.
 */
using System;
using UnityEngine;

internal sealed class MachineDefinitionDependencyViewId : NetworkEvents.NetworkDependencyViewId
{
    public MachineModel model;
    public int owner;
    public Vector3 spawnPosition;
    public Quaternion spawnRotation;
    public uint playerLevel;
    public string playerName;
    public uint playerKills;

    public MachineDefinitionDependencyViewId(byte[] data) : base(data)
    {

    }

    public MachineDefinitionDependencyViewId(MachineModel _model, int _owner, Vector3 _spawnPosition, Quaternion _spawnRotation, uint _playerLevel, string _playerName, uint _playerKills, NetworkViewID _viewId)
    {
        model = _model;
        owner = _owner;
        spawnPosition = _spawnPosition;
        spawnRotation = _spawnRotation;
        playerLevel = _playerLevel;
        playerName = _playerName;
        playerKills = _playerKills;
        this.viewId = _viewId;
    }

    public override byte[] Serialise()
    {
        // The fields are appended after the model's own bytes, so a reader has to consume the
        // model before reaching the owner byte.
        using (var stream = model.BuildBinaryStream())
        {
            stream.WriteByte((byte)owner);

            // BitConverter writes in the machine's byte order; level, name length and kills each
            // take four bytes, in that order.
            stream.Write(BitConverter.GetBytes(playerLevel), 0, 4);

            var encoding = new System.Text.ASCIIEncoding();
            stream.Write(BitConverter.GetBytes(playerName.Length), 0, 4);
            stream.Write(encoding.GetBytes(playerName), 0, playerName.Length);

            stream.Write(BitConverter.GetBytes(playerKills), 0, 4);

            var s3 = DataCompressor.CompressVector3(spawnPosition, DataCompressor.CompressionType.MachinePosition);
            var q3 = DataCompressor.CompressQuaternion(spawnRotation, DataCompressor.CompressionType.MachineRotation);

            // Only the first two bytes of each compressed component's BitConverter output are
            // written, six bytes per vector or rotation.
            stream.Write(BitConverter.GetBytes(s3.x), 0, 2);
            stream.Write(BitConverter.GetBytes(s3.y), 0, 2);
            stream.Write(BitConverter.GetBytes(s3.z), 0, 2);

            stream.Write(BitConverter.GetBytes(q3.x), 0, 2);
            stream.Write(BitConverter.GetBytes(q3.y), 0, 2);
            stream.Write(BitConverter.GetBytes(q3.z), 0, 2);

            return stream.ToArray();
        }
    }
}
