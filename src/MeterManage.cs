/*
 * Keeps meters in a singly linked list that runs through each Meter's next field, with Meter_list
 * as the head that every method shares. Add appends, Delete and Deletes unlink entries, and
 * UpdateMeters and DrawMeters walk the list from the head, so meters update and draw in the order
 * they were added.
 */
using System;

using Microsoft.Xna.Framework;

namespace Gauntlet
{
	static class MeterManage
	{
		// オリの時と少し仕様を変えた：毎回の Add(),Delete() のコストを軽減した。

		//  一番効率が悪かったのは Add 
		//  それを少し効率的にしただけ。
		//  あとは削除処理を減らした。 
		//
		// 動作の前提条件
		//  ・ Add() は、Update でもDraw でも使わない。
		//				(Shot::ShotManage を見習って、やっていい ... たぶん。)

		// リスト
		static Meter		Meter_list;

		// 追加
		static public void Add ( Meter fg )
		{
			Meter	p = Meter_list, pprev = null ;

			if ( Meter_list == null )
			{
				Meter_list = fg ;
			
				return ;
			}

			// Walks to the tail so insertion order is kept; when the loop ends pprev is the last
			// node and takes fg as its next, which makes every Add cost one pass over the list.
			while(true)
			{
				if ( p == null )
				{
					p = fg ;

					if ( pprev != null )
					{
						pprev.next = p ;
					}

					break ;
				}

				pprev = p ;

				p = p.next;
			}
		}


		// AllDelete
		static public void	DeleteAll ( )
		{
			Meter_list = null ;
		}	


		// Single Delete
		static public void Delete(Meter Meter)
		{
			Meter		j = Meter_list, k = null ;

			// Only the first node that is the same object as Meter is unlinked, with k trailing
			// one node behind; if the meter is not in the list, nothing changes.
			for(;;)
			{
				if ( j == null )	break ;

				if ( j == Meter )
				{
					if ( k == null )
						Meter_list = j.next ;
					else
						k.next = j.next ;


					break ;
				}


				k = j;

				j = j.next ;
			}


		}

		static public void	Deletes ( )
		{
			bool fin ;

			
			do
			{
				
				Meter p = Meter_list;

				fin = false;

				// Each removal breaks out and the scan restarts from the head because Delete
				// relinks nodes; the do-while stops after a full pass that finds no delete_flag.
				while(true)
				{
					if ( p == null)	break ;

					if ( p.delete_flag )
					{				   
						Delete( p );
						fin = true;
						break;
					}

					p = p.next ;
				}				
			}
			while(fin);
		}


		static public void	DrawMeters ( )
		{
			for (Meter p = Meter_list; p != null; p = p.next)
			{
				p.Draw();
			}
		}

		static public void	UpdateMeters ( GameTime gameTime )
		{
			for (Meter p = Meter_list; p != null; p = p.next)
			{
				p.Update(gameTime);
			}
		}
	}
}
