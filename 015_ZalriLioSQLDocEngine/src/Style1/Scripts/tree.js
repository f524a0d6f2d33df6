// SQL Doc navigation tree: shows the zNodes array the page defines with zTree in the element
// "newTree". A node's page opens in the frame named DATA when the tree is in a frameset, else in
// this window.
$(function () {
    if (typeof zNodes === "undefined") {
        return;
    }
    var setting = {
        data: { simpleData: { enable: true } },
        callback: {
            onClick: function (event, treeId, node) {
                if (!node.file) {
                    return;
                }
                var target = window.parent && window.parent !== window && window.parent.frames["DATA"];
                if (target) {
                    target.location.href = node.file;
                } else {
                    window.location.href = node.file;
                }
            }
        }
    };
    $.fn.zTree.init($("#newTree"), setting, zNodes);
});
