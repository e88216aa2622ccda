/*
 * Declares a zone cluster preparation step that takes cell positions, vein data, a time span, a
 * cancellation token, a list of cluster data and a zone name.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public interface IZoneCluster
{
	void Prepare
	(
		IEnumerable<Vector3Int> positions,
		LevelVeinData veinData,
		TimeSpan span,
		CancellationToken token,
		IList<ClusterData> clusters,
		string zoneName
	);
}
