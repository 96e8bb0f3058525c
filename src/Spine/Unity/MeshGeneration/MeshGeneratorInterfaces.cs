/*
 * Three mesh-generator contracts. The first builds one Mesh from a skeleton at a set scale, the
 * second builds meshes and materials from a range of submesh instructions, and the third derives
 * an instruction from a skeleton before meshing it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity.MeshGeneration {
	public interface ISimpleMeshGenerator {
		float Scale { set; }
		Mesh GenerateMesh (Skeleton skeleton);
		Mesh LastGeneratedMesh { get; }
	}

	public interface ISubmeshSetMeshGenerator {
		MeshAndMaterials GenerateMesh (ExposedList<SubmeshInstruction> instructions, int startSubmesh, int endSubmesh);
		bool GenerateNormals { get; set; }
	}

	public interface ISubmeshedMeshGenerator {
		SubmeshedMeshInstruction GenerateInstruction (Skeleton skeleton);
		MeshAndMaterials GenerateMesh (SubmeshedMeshInstruction wholeMeshInstruction);
		List<Slot> Separators { get; }
	}
}
