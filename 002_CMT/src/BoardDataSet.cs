/*
 * Packs one board element, made of a board bit type, a color, a rotation and an extra life count,
 * into a single int, and groups such elements per cell. BoardObjectData packs the fields in Init
 * and unpacks them in its getters, which fall back to a default when a stored field is out of
 * range. BoardDataSet holds one piece, one board element and optional gimmick and mark lists, and
 * it creates each list on the first add.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/**
 *  ボードの情報（１つ）
 */
public class BoardObjectData 
{
	// 上位からBoardBit : 16bit
	// Color : 8bit
	// Rotate : 4bit
	// AddLife : 4bit
	private int Boardbit;

	// ピース分も渡しているのでピースの時はそっちを使うように別途切り分ける
	private readonly PuzzleSetting.BoardBitType[] GimicsWithPiece = new[] {
		PuzzleSetting.BoardBitType.Stone, 
	};

	// 本体
	public BoardObjectData(PuzzleSetting.BoardBitType bitType) {
		Boardbit = 0;
		// Omitted arguments default to a random color, a downward rotation and no extra life.
		Init(bitType, PuzzleSetting.BoardBitType.ColorRandom, PuzzleSetting.BoardBitType.RotateDown, PuzzleSetting.BoardBitType.AddLife0);
	}
	// 本体
	public BoardObjectData(PuzzleSetting.BoardBitType bitType, PuzzleSetting.BoardBitType color) {
		Boardbit = 0;
		Init(bitType, color, PuzzleSetting.BoardBitType.RotateDown, PuzzleSetting.BoardBitType.AddLife0);
	}
	// 本体
	public BoardObjectData(PuzzleSetting.BoardBitType bitType, PuzzleSetting.BoardBitType color, PuzzleSetting.BoardBitType rotate, PuzzleSetting.BoardBitType life) {
		Boardbit = 0;
		Init(bitType, color, rotate, life);
	}

	public PuzzleSetting.BoardBitType BitType {
		get {
			// Masking after the shift recovers the 16 bits that Init stored, even when the packed
			// int is negative; any higher bits of the enum value are lost in packing.
			return (PuzzleSetting.BoardBitType)((Boardbit >> 16) & 0xffff);
		}
	}

	public PuzzleSetting.BoardBitType Color {
		get { 
			// Only stored bytes 1 to 6 come back unchanged, e.g. 3 gives c = 2 and returns 3; a
			// byte of 0 or above 6 reads as ColorRandom.
			int c = ((Boardbit >> 8) & 0xff) - 1;
			if (0 > c || 6 <= c) {
				return PuzzleSetting.BoardBitType.ColorRandom;
			}
			return (PuzzleSetting.BoardBitType)(c + 1);
		}
	}

	public PuzzleSetting.BoardBitType Rotate {
		get { 
			int r = ((Boardbit >> 4) & 0x0f);
			if (0 > r || 4 <= r) {
				return PuzzleSetting.BoardBitType.RotateDown;
			}
			// Rotation is stored as an offset from 900, e.g. a stored 2 returns the type valued
			// 902; nibbles 4 to 15 give RotateDown.
			return (PuzzleSetting.BoardBitType)(r + 900); // Δ:900
		}
	}

	public int AddLife {
		get {
			// Life is stored as an offset from 910, so only offsets 0 to 9 come back unchanged;
			// nibbles 10 to 15 read as 0.
			int l = (Boardbit & 0x0f);
			if (0 > l || 10 <= l) {
				return 0;
			}
			return l;
		}
	}

	private void Init(PuzzleSetting.BoardBitType bitType, PuzzleSetting.BoardBitType color, PuzzleSetting.BoardBitType rotate, PuzzleSetting.BoardBitType life) {
		int c = (int)color;
		int r = (int)rotate - 900;  // Δ:900
		int l = (int)life - 910;
		Boardbit = (((int)bitType & 0xffff) << 16) | ((c & 0xff) << 8) | ((r & 0x0f) << 4) | ((l & 0x0f));
	}

	public override string ToString() {
		return string.Format("[BoardObjectData: BitType={0}, Color={1}, Rotate={2}, AddLife={3}]",BitType, Color, Rotate, AddLife);
	}

	// ピースとの同時セットは１個のみのギミック、ただし４個のブロックギミックは、ピース別途で確認すること
	public bool IsWithPiece() {
		// Stone is the only entry in the list, so this is true just for that bit type.
		return Array.IndexOf(GimicsWithPiece, BitType) >= 0;
	}
}


///
/// ボード内の情報をセットで持つクラス
///
public class	BoardDataSet {
	public BoardDataSet() {
		this.PieceData = null;
		this.BoardData = null;
		this.GimicData = null;
		this.MarkData = null;
	}

	public BoardDataSet(
			BoardObjectData piece,
			BoardObjectData board,
			BoardObjectData[] gimic,
			BoardObjectData[] mark
			) {
		this.PieceData = piece;
		this.BoardData = board;
		// Arrays are copied into new lists, so later adds do not touch the caller's array; a null
		// array stays null until AddGimic or AddMark creates the list.
		this.GimicData = ( null != gimic ) ? new	List< BoardObjectData >( gimic ) : null;
		this.	MarkData	= ( null != mark ) ? new	List< BoardObjectData >(	mark )	:	null;
	}

	public	BoardObjectData	PieceData{get; private set;}
	public	BoardObjectData	BoardData{get; private set;}
	public	List< BoardObjectData >	GimicData{get; private set;}
	public	List< BoardObjectData >	MarkData{get; private set;}

	public void SetPiece(PuzzleSetting.BoardBitType bitType,
	                     PuzzleSetting.BoardBitType color,
	                     PuzzleSetting.BoardBitType rotate,
	                     PuzzleSetting.BoardBitType life) {
		this.PieceData = new BoardObjectData(bitType, color, rotate, life);
	}

	public void SetBoard(PuzzleSetting.BoardBitType bitType,
	                     PuzzleSetting.BoardBitType color,
	                     PuzzleSetting.BoardBitType rotate,
	                     PuzzleSetting.BoardBitType life) {
		this.BoardData = new BoardObjectData(bitType, color, rotate, life);
	}

	public void AddGimic(PuzzleSetting.BoardBitType bitType,
	                     PuzzleSetting.BoardBitType color,
	                     PuzzleSetting.BoardBitType rotate,
	                     PuzzleSetting.BoardBitType life) {
		if (null == this.GimicData) {
			this.GimicData = new List<BoardObjectData>();
		}
		this.GimicData.Add(new BoardObjectData(bitType, color, rotate, life));
	}

	public void AddMark(PuzzleSetting.BoardBitType bitType,
	                     PuzzleSetting.BoardBitType color,
	                     PuzzleSetting.BoardBitType rotate,
	                     PuzzleSetting.BoardBitType life) {
		if (null == this.MarkData) {
			this.MarkData = new List<BoardObjectData>();
		}
		this.MarkData.Add(new BoardObjectData(bitType, color, rotate, life));
	}
}
