/*
 * A node in a tree with a name, its children and its parent, so the tree can be walked both down
 * and up.
 */
using System.Collections;
using System.Collections.Generic;

namespace ZalriLio.SQLDoc.Engine.ObjectTree
{    
    public interface ITreeNode    
    {
        string Name { get; }

        IEnumerable<ITreeNode> Children { get; }
        
        ITreeNode Parent { get; }
        
        
    }


    
    
}
